/*
 * Scene-wide registry reached through the static instance. It maps network ids to players, bots
 * and cards, keeps each player's hand, and holds the table's cards and bets along with the game
 * state. RegisterPlayer wires turn order: when the fourth entry arrives while waiting or after a
 * disconnect, the four are linked in a ring and dealing starts. The first registered player also
 * supplies the static GameMaster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Advertisements;
using System.Linq;

public class GameManager : MonoBehaviour {

    public static GameManager instance;
	public static GameMaster gameMaster;

    public enum GameState { 
        WAITING_FOR_PLAYERS, 
        DEALING, 
        BETTING, 
        PLAYING,
        PLAYER_DISCONNECTED
    };
    public GameState gameState;

    private Dictionary<string, Player> players = new Dictionary<string, Player>();
    private Dictionary<string, Bot> bots = new Dictionary<string, Bot>();

    private Dictionary<string, Card> cards = new Dictionary<string, Card>();

    public Player localPlayer;

    public GameObject playerPrefab;

    private Dictionary<string, List<Card>> playerCards = new Dictionary<string, List<Card>>();


    public List<Card> cardsOnTable = new List<Card>();
    public List<int> betsOnTable = new List<int>();

    public List<GameObject> thrownedCardPositions;

    void Awake() {

        // A second manager logs and returns without replacing instance, so every caller keeps
        // using the first one.
        if (instance != null) {
            Debug.Log("Only one GameManagement should be created.");
            return;
        }

        instance = this;
        gameState = GameState.WAITING_FOR_PLAYERS;
    }

    void Start() {
        // Keeps the device screen on for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void SignIn() {
        if (!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated) {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => {
                if (success) {
                }
            }, /* silent = */ true);
        } else {
            Debug.Log("We're already signed in");
        }
    }

    public IEnumerator IShowAd() {

        // Polls once per frame until the rewarded video placement can be shown.
        while (!Advertisement.IsReady("rewardedVideo")){
            yield return null;
        }
        Advertisement.Show("rewardedVideo");
    }

    public void RegisterPlayer(string networkId, Player p) {

        // Add throws on a duplicate id.
        players.Add(networkId, p);

        if (players.Count == 1) {
			// The first player to register provides the GameMaster that everyone shares.
			gameMaster = p.GetComponent<GameMaster> ();
		}

        if (players.Count == 4 && (gameState == GameState.WAITING_FOR_PLAYERS || gameState == GameState.PLAYER_DISCONNECTED)) {
            // The four seats are taken in the dictionary's enumeration order.
            Player p0 = players.ElementAt(0).Value;
            Player p1 = players.ElementAt(1).Value;
            Player p2 = players.ElementAt(2).Value;
            Player p3 = players.ElementAt(3).Value;

            p0.nextPlayer = p1;
            p1.nextPlayer = p2;
            p2.nextPlayer = p3;
            // The ring closes here: after p3 comes p0 again.
            p3.nextPlayer = p0;
			
			gameState = GameState.DEALING;
        }
    }

    public void RegisterBot(Bot b, string behalfOf="-1") {
		// The id is the current bot count, so the first bot gets "0" and the next "1".
		b.botId = bots.Count.ToString ();
		bots.Add(b.botId, b);
        // A null entry fills the seat, so the players count includes bots and GetPlayer returns
        // null for a bot id.
        players.Add(b.botId, null);
    }

    public void RegisterCard(string networkId, Card c) {
        cards.Add(networkId, c);
    }

    public void UnregisterCard(string networkId) {
        cards.Remove(networkId);
    }

    public void RegisterPlayerCard(string playerNetworkId, Card c) {

        // The first card for a player creates that player's list; later cards are appended.
        if (playerCards.ContainsKey(playerNetworkId)) {
            playerCards[playerNetworkId].Add(c);
        } else {
            List<Card> l = new List<Card>();
            l.Add(c);
            playerCards.Add(playerNetworkId, l);
        }
    }

    public void UnregisterPlayerCard(string playerNetworkId, Card c) {
        // Throws if the player never had a card registered.
        playerCards[playerNetworkId].Remove(c);
    }

    public Player GetPlayer(string networkId) {
        return players[networkId];
    }

    public Dictionary<string, Player> GetAllPlayers() {
        // Returns the live dictionary, not a copy, so callers see later registrations.
        return players;
    }

    public Card GetCard(string networkId) {
        return cards[networkId];
    }

    public Dictionary<string, Card> GetAllCards() {
        return cards;
    }

    public List<Card> GetPlayerCards(string playerNetworkId) {
        return playerCards[playerNetworkId];
    }

}
