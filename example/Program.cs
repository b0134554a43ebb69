using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: runs the frames from scene 0 and taps as a player would, printing what
/// the screens show. Arguments: the room name (default "test"), the bet (default 3) and the number
/// of rounds (default 1). The account is read from PLAY_GAMES_USER and PLAY_GAMES_AVATAR_URL.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string room = args.Length > 0 ? args[0] : "test";
        int bet = args.Length > 1 ? int.Parse(args[1]) : 3;
        int rounds = args.Length > 2 ? int.Parse(args[2]) : 1;

        Scenes.Register();
        if (!SignIn())
        {
            Console.WriteLine("loading: " + GameObject.Find("ErrorText").GetComponent<Text>().text);
            return 1;
        }

        void PrintLobby()
        {
            foreach (LobbyPlayer p in LobbyPlayerList._instance.playerListContentTransform.GetComponentsInChildren<LobbyPlayer>())
            {
                Console.WriteLine("lobby: " + p.playerName.text + " [" + p.ContinueWithBotsButton.GetComponentInChildren<Text>().text + "]");
            }
        }
        LobbyPlayer lobbyPlayer = Host(room);
        PrintLobby();
        lobbyPlayer.ContinueWithBots();
        PrintLobby();

        int shown = 0;
        for (int frame = 0; frame < 100000; frame++)
        {
            Engine.Frame();
            TapBet(bet);
            TapCards();
            Player local = GameManager.instance?.localPlayer;
            if (local == null || Tricks(local) == shown)
            {
                continue;
            }
            shown = Tricks(local);
            Engine.Frame();
            PlayerUI ui = local.GetComponent<PlayerSetup>().playerUI.GetComponent<PlayerUI>();
            Console.WriteLine("trick " + shown + ": " + string.Join(" | ", new[] { ui.self, ui.right, ui.across, ui.left }.Select(seat =>
                seat.transform.Find("Name").GetComponent<Text>().text + " " + seat.transform.Find("Bet").GetComponent<Text>().text)));
            if (local.scoresInGame.Count >= rounds)
            {
                return 0;
            }
        }
        return 1;
    }

    /// <summary>Runs frames until the condition holds; false if it never does.</summary>
    public static bool Run(Func<bool> until, int frames = 2000)
    {
        for (int i = 0; i < frames && !until(); i++)
        {
            Engine.Frame();
        }
        return until();
    }

    /// <summary>Starts at scene 0 and waits for the lobby; false when sign-in fails.</summary>
    public static bool SignIn()
    {
        SceneManager.LoadSceneAsync(0);
        return Run(() => SceneManager.GetActiveScene().buildIndex == 1, 600);
    }

    /// <summary>Presses the quick-join button while no room is listed, then hosts the room.</summary>
    public static LobbyPlayer Host(string room)
    {
        GameObject menu = GameObject.Find("Menu");
        menu.GetComponent<LobbyMainMenu>().JoinRoom();
        menu.GetComponent<HostGame>().SetRoomName(room);
        menu.GetComponent<HostGame>().CreateRoom();
        Run(() => false, 2);
        return LobbyPlayerList._instance.playerListContentTransform.GetComponentInChildren<LobbyPlayer>();
    }

    /// <summary>Presses the bet button when the bet panel shows.</summary>
    public static void TapBet(int bet)
    {
        GameObject ui = GameManager.instance?.localPlayer?.GetComponent<PlayerSetup>().playerUI;
        if (ui != null && ui.GetComponent<PlayerUI>().betScreenPrefab.activeSelf)
        {
            ui.GetComponentInChildren<PlayerUIBet>().Bet(bet);
        }
    }

    /// <summary>On the local seat's turn, taps the cards of its hand in order until one is taken.</summary>
    public static void TapCards()
    {
        Player local = GameManager.instance?.localPlayer;
        foreach (Card card in local?.cards.ToList() ?? Enumerable.Empty<Card>().ToList())
        {
            if (!local.GetComponent<PlayerMove>().needToMove)
            {
                break;
            }
            card.gameObject.SendMessage("OnMouseDown");
        }
    }

    /// <summary>Tricks played in the game so far.</summary>
    static int Tricks(Player local)
    {
        return local.scoresInGame.Count * 13 + GameManager.instance.GetAllPlayers().Values.Sum(p => p.winningTurnInRound);
    }
}
