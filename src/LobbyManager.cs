using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The lobby's network manager: reachable through s_Singleton once it starts, and hands each new
/// game player to the LobbyHook on its own object.
/// </summary>
public class LobbyManager : NetworkLobbyManager
{
    public static LobbyManager s_Singleton;

    void Start()
    {
        s_Singleton = this;
    }

    public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
    {
        GetComponent<LobbyHook>().OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer, gamePlayer);
        return true;
    }
}
