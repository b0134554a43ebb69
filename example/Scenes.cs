/*
 * Builds in code the objects that the game's scripts and Program look up. Register first makes the
 * card, HUD, bot, player and lobby-player prefabs as inactive root objects that survive scene
 * loads. It then registers three scene builders by build index, and Engine runs each one when its
 * scene loads. Loading, Lobby and Game each create fresh root objects with the components and
 * fields those scripts read. The prefab order matters: cardPrefab and hudPrefab must exist before
 * PlayerPrefab reads them, and botPrefab must exist before playerPrefab. Register must run before
 * any scene load, because the builders read the static prefab fields.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// What the engine would load from its files, built in code: the three scenes and the prefabs.
/// All art is blank.
/// </summary>
public static class Scenes
{
    public static GameObject lobbyPlayerPrefab, playerPrefab, botPrefab, cardPrefab, hudPrefab;

    public static void Register()
    {
        cardPrefab = Prefab("Card");
        cardPrefab.AddComponent<Card>().frontTexture = new Texture2D(1, 1);
        cardPrefab.AddComponent<MeshRenderer>();

        hudPrefab = Prefab("PlayerUI");
        PlayerUI ui = hudPrefab.AddComponent<PlayerUI>();
        ui.self = Seat("Self");
        ui.right = Seat("Right");
        ui.across = Seat("Across");
        ui.left = Seat("Left");
        ui.continueWithBots = Button(hudPrefab, "ContinueWithBots");
        ui.betScreenPrefab = Child(hudPrefab, "BetPanel");
        ui.betScreenPrefab.AddComponent<PlayerUIBet>();
        // TapBet in Program presses only while this panel's activeSelf is true, so the panel
        // starts hidden until the game shows it.
        ui.betScreenPrefab.SetActive(false);

        // The bot is built first, with no bot prefab of its own, so that the player prefab's
        // GameMaster can point at it.
        botPrefab = PlayerPrefab("Bot", null);
        playerPrefab = PlayerPrefab("Player", botPrefab);

        lobbyPlayerPrefab = Prefab("LobbyPlayer");
        LobbyPlayer lobbyPlayer = lobbyPlayerPrefab.AddComponent<LobbyPlayer>();
        lobbyPlayer.playerAvatar = Child(lobbyPlayerPrefab, "Avatar").AddComponent<Image>();
        lobbyPlayer.playerName = Child(lobbyPlayerPrefab, "Name").AddComponent<Text>();
        lobbyPlayer.ContinueWithBotsButton = Button(lobbyPlayerPrefab, "Button");

        // These indexes and names must match their users: SignIn loads index 0 and waits for index
        // 1, and the lobby finds the play scene by its name "Game".
        Engine.AddScene(0, "Loading", Loading);
        Engine.AddScene(1, "Lobby", Lobby);
        Engine.AddScene(2, "Game", Game);
    }

    static void Loading()
    {
        LoadingManager loading = new GameObject("LoadingManager").AddComponent<LoadingManager>();
        loading.globalVariables = new GameObject("GlobalVariablesGO").AddComponent<GlobalVariables>();
        loading.errorLoadingText = Child(loading.gameObject, "ErrorText").AddComponent<Text>();
        // GameObject.Find skips inactive objects, so Program can read ErrorText only after
        // something activates it.
        loading.errorLoadingText.gameObject.SetActive(false);
    }

    static void Lobby()
    {
        LobbyManager manager = new GameObject("LobbyManager").AddComponent<LobbyManager>();
        manager.gameObject.AddComponent<PlayerLobbyHook>();
        manager.lobbyPlayerPrefab = lobbyPlayerPrefab.GetComponent<LobbyPlayer>();
        manager.gamePlayerPrefab = playerPrefab;
        manager.playScene = "Game";
        // With 1 here, the lobby can begin with only the host's own connection.
        manager.minPlayers = 1;

        GameObject menu = new GameObject("Menu");
        menu.AddComponent<HostGame>();
        menu.AddComponent<JoinGame>();
        menu.AddComponent<LobbyMainMenu>().lobbyManager = manager;

        LobbyPlayerList list = new GameObject("LobbyPlayerList").AddComponent<LobbyPlayerList>();
        // Every object here carries a RectTransform as its transform, so this GetComponent finds
        // it without adding one.
        list.playerListContentTransform = Child(list.gameObject, "Content").GetComponent<RectTransform>();
    }

    static void Game()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.thrownedCardPositions = new List<GameObject>();
        // These four points are added to thrownedCardPositions in this order. All of them share
        // one name, so only their index tells them apart.
        foreach (Vector3 place in new[] { new Vector3(0, -1, 0), new Vector3(1.5f, 0, 0), new Vector3(0, 1, 0), new Vector3(-1.5f, 0, 0) })
        {
            GameObject position = Child(manager.gameObject, "ThrownCardPosition");
            position.transform.position = place;
            manager.thrownedCardPositions.Add(position);
        }

        GameObject server = new GameObject("Server");
        // The NetworkIdentity starts with netId 0, so the server spawns this object once it runs,
        // after the scene is built.
        server.AddComponent<NetworkIdentity>();
        server.AddComponent<Server>();
        server.AddComponent<ServerCheckBet>();
        server.AddComponent<ServerCheckMove>();
    }

    static GameObject PlayerPrefab(string name, GameObject bot)
    {
        GameObject player = Prefab(name);
        player.AddComponent<Player>();
        player.AddComponent<PlayerSetup>().playerUIPrefab = hudPrefab;
        player.AddComponent<PlayerMove>();
        player.AddComponent<PlayerBet>();
        player.AddComponent<PlayerBot>();
        player.AddComponent<GameMaster>().botPrefab = bot;
        PlayerDealer dealer = player.AddComponent<PlayerDealer>();
        // cardPrefab is a non-public field set by reflection. If it is renamed, GetField returns
        // null and SetValue throws.
        typeof(PlayerDealer).GetField("cardPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dealer, cardPrefab);
        return player;
    }

    /// <summary>A prefab: an inactive root object, kept across scenes.</summary>
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        // Inactive, so the prefab's own components never get Awake, Start or Update; copies made
        // by Instantiate come out active.
        prefab.SetActive(false);
        Object.DontDestroyOnLoad(prefab);
        return prefab;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // false keeps the child's local position, rotation and scale.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Button>();
        // The label is a child, so Program reads it through GetComponentInChildren<Text>.
        Child(button, "Text").AddComponent<Text>();
        return button;
    }

    static GameObject Seat(string name)
    {
        GameObject seat = Child(hudPrefab, name);
        // Transform.Find looks these children up by exact name; Program reads Name and Bet from
        // each seat.
        Child(seat, "ProfilePhoto").AddComponent<Image>();
        Child(seat, "Name").AddComponent<Text>();
        Child(seat, "Bet").AddComponent<Text>();
        return seat;
    }
}
