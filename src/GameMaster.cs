/*
 * Fills empty seats with bots from the host. Only on the local player's object on the server, each
 * frame spawns one bot while lobby players plus bots created is below four.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GameMaster : NetworkBehaviour {

    private Dictionary<string, Player> players;

    public GameObject botPrefab;
    public bool continueWithBots;
    
    public int botCreated;

    // Use this for initialization
    void Start () {

        // Holds GameManager's own player dictionary.
        players = GameManager.instance.GetAllPlayers();
        botCreated = 0;
    }
	
	// Update is called once per frame
	void Update () {

        if (!isLocalPlayer) {
            return;
        }

        if (!isServer) {
            return;
        }

        // With 2 lobby players, bots are made on two successive frames, until botCreated reaches
        // 2.
        if (LobbyManager.s_Singleton.numPlayers + botCreated < 4) {
            botCreated++;
            CreateBot();
        }

    }

    public void CreateBot(Player p = null) {

        GameObject bot = Instantiate(botPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        // The flag is set before spawning, so clients receive the object already marked as a bot.
        bot.GetComponent<Player>().isBot = true;
        NetworkServer.Spawn(bot);
    }
}
