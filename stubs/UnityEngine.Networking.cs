// Stand-in for the engine's networking layer (UnityEngine.Networking, its matchmaker and lobby):
// a host, its server and its own client in one process, with no transport. Commands and ClientRpcs
// run at once when called; a changed SyncVar reaches its hook on the next frame. Only what the
// game's scripts, example/ and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public struct NetworkInstanceId
    {
        public uint Value;
        public override string ToString() => Value.ToString();
    }

    public class NetworkConnection
    {
        public int connectionId = -1;
        internal GameObject player;
    }

    public class NetworkClient
    {
        public NetworkConnection connection;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        internal bool isLocalPlayer;
        internal NetworkConnection connectionToClient;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal Dictionary<FieldInfo, object> synced;
        NetworkIdentity identity => GetComponent<NetworkIdentity>();

        public bool isServer => NetworkServer.active && identity != null && identity.netId.Value != 0;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;
        public bool hasAuthority => identity != null && identity.connectionToClient != null;
        public NetworkInstanceId netId => identity.netId;
        public NetworkConnection connectionToClient => identity.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public static class NetworkServer
    {
        public static bool active { get; private set; }
        internal static List<NetworkConnection> connections = new List<NetworkConnection>();
        static readonly List<NetworkBehaviour> spawned = new List<NetworkBehaviour>();
        static uint lastId;

        internal static void Reset()
        {
            active = false;
            connections.Clear();
            spawned.Clear();
            lastId = 0;
            NetworkMatch.rooms.Clear();
            NetworkManager.singleton = null;
        }

        /// <summary>
        /// Both arguments are ignored and nothing is opened: this stub only sets active, while the
        /// engine's Listen opens a connection for the match.
        /// </summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            active = true;
            return true;
        }

        public static void Spawn(GameObject obj)
        {
            Spawn(obj, null, false);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            Spawn(obj, conn, false);
            return true;
        }

        internal static void Spawn(GameObject obj, NetworkConnection owner, bool localPlayer)
        {
            // A missing NetworkIdentity is added here, whereas the engine refuses to spawn an
            // object that has none.
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            id.netId = new NetworkInstanceId { Value = ++lastId };
            id.connectionToClient = owner;
            id.isLocalPlayer = localPlayer;
            NetworkBehaviour[] behaviours = obj.components.OfType<NetworkBehaviour>().ToArray();
            foreach (NetworkBehaviour b in behaviours)
            {
                b.synced = SyncVars(b).ToDictionary(f => f, f => f.GetValue(b));
                spawned.Add(b);
            }
            foreach (NetworkBehaviour b in behaviours)
                b.OnStartServer();
            foreach (NetworkBehaviour b in behaviours)
                b.OnStartClient();
            if (localPlayer)
                foreach (NetworkBehaviour b in behaviours)
                    b.OnStartLocalPlayer();
        }

        static IEnumerable<FieldInfo> SyncVars(NetworkBehaviour b)
        {
            return b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SyncVarAttribute)));
        }

        /// <summary>Spawns the scene's own networked objects, once the server runs.</summary>
        internal static void SpawnObjects()
        {
            foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy && o.GetComponent<NetworkIdentity>()?.netId.Value == 0).ToList())
                Spawn(o);
        }

        /// <summary>Delivers each SyncVar changed since the last frame to its hook.</summary>
        internal static void Replicate()
        {
            foreach (NetworkBehaviour b in spawned.Where(b => !b.destroyed).ToList())
                foreach (FieldInfo f in b.synced.Keys.ToList())
                {
                    object value = f.GetValue(b);
                    if (Equals(value, b.synced[f]))
                        continue;
                    b.synced[f] = value;
                    string hook = f.GetCustomAttribute<SyncVarAttribute>().hook;
                    // The hook runs after the field already holds the new value. In the engine,
                    // the hook is called in place of the assignment and must store the value it
                    // receives.
                    if (hook != null)
                        b.GetType().GetMethod(hook).Invoke(b, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
                }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public NetworkClient client;

        public int numPlayers => NetworkServer.connections.Count(c => c.player != null);

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartMatchMaker()
        {
            matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        /// <summary>Starts the server and the host's own client, whose connection gets its player.</summary>
        public NetworkClient StartHost(MatchInfo info)
        {
            NetworkServer.Listen(info, 7777);
            matchInfo = info;
            NetworkConnection conn = new NetworkConnection { connectionId = 0 };
            NetworkServer.connections.Add(conn);
            client = new NetworkClient { connection = conn };
            AddPlayer(conn);
            return client;
        }

        internal virtual void AddPlayer(NetworkConnection conn) { }

        /// <summary>A client connected to the match; with no transport nothing reaches it.</summary>
        public NetworkClient StartClient(MatchInfo info)
        {
            matchInfo = info;
            client = new NetworkClient { connection = new NetworkConnection { connectionId = 1 } };
            return client;
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
                StartClient(matchInfo);
        }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string playScene;
        public int minPlayers;
        bool playing;

        internal override void AddPlayer(NetworkConnection conn)
        {
            // The lobby player is made and spawned at once inside StartHost, and
            // OnClientEnterLobby is called directly; in the engine this waits for the client's
            // request to add a player.
            conn.player = Instantiate(lobbyPlayerPrefab.gameObject);
            NetworkServer.Spawn(conn.player, conn, true);
            conn.player.GetComponent<NetworkLobbyPlayer>().OnClientEnterLobby();
        }

        /// <summary>
        /// When every lobby player is ready, and there are enough, the play scene is loaded and each
        /// connection's lobby player is replaced by a game player.
        /// </summary>
        internal void CheckReadyToBegin()
        {
            List<NetworkConnection> lobby = NetworkServer.connections.Where(c => c.player?.GetComponent<NetworkLobbyPlayer>() != null).ToList();
            if (playing || lobby.Count < minPlayers || lobby.Any(c => !c.player.GetComponent<NetworkLobbyPlayer>().readyToBegin))
                return;
            playing = true;
            Engine.LoadScene(Engine.IndexOf(playScene), () =>
            {
                NetworkServer.SpawnObjects();
                foreach (NetworkConnection conn in lobby)
                {
                    GameObject gamePlayer = Instantiate(gamePlayerPrefab);
                    if (!OnLobbyServerSceneLoadedForPlayer(conn.player, gamePlayer))
                        continue;
                    conn.player = gamePlayer;
                    NetworkServer.Spawn(gamePlayer, conn, true);
                }
            });
        }

        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            return true;
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        public void SendReadyToBeginMessage()
        {
            readyToBegin = true;
            OnClientReady(true);
            ((NetworkLobbyManager)NetworkManager.singleton).CheckReadyToBegin();
        }

        public virtual void OnClientReady(bool readyState) { }
        public virtual void OnClientEnterLobby() { }
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { }
}

namespace UnityEngine.Networking.Match
{
    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public NetworkID networkId;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public string name;
        public int maxSize;
        public int currentSize;
    }

    /// <summary>The matchmaker: one list of rooms in the process, answered at once.</summary>
    public class NetworkMatch : MonoBehaviour
    {
        internal static List<MatchInfoSnapshot> rooms = new List<MatchInfoSnapshot>();

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // The password, advertise flag, addresses and score are ignored here, and room ids
            // count up from 1 in creation order.
            MatchInfoSnapshot room = new MatchInfoSnapshot { networkId = (NetworkID)(rooms.Count + 1), name = matchName, maxSize = (int)matchSize, currentSize = 1 };
            rooms.Add(room);
            callback(true, "", new MatchInfo { networkId = room.networkId });
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            callback(true, "", rooms.Where(r => r.name.Contains(matchNameFilter)).Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList());
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchInfoSnapshot room = rooms.Find(r => r.networkId == netId);
            // Joining ignores the password; only an unknown or full room fails.
            if (room == null || room.currentSize >= room.maxSize)
            {
                callback(false, "no room to join", null);
                return;
            }
            room.currentSize++;
            callback(true, "", new MatchInfo { networkId = netId });
        }
    }
}
