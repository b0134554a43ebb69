/*
 * Handles bids for one player. A local human's bid comes from the UI through InitializeBet and a
 * bot's through InitializeBotBet, and both reach the server as CmdBet for ServerCheckBet to judge.
 * Update runs only on the local player's client, where it shows the bet screen while betting if
 * needToBet is set and hides it during play.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerBet : NetworkBehaviour
{
    Player player;

    /// <summary>
    /// Set by Server.RpcSetNext for the seat whose turn it is to bid.
    /// </summary>
    public bool needToBet;

    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        switch (GameManager.instance.gameState)
        {
            case GameManager.GameState.WAITING_FOR_PLAYERS:
                break;
            case GameManager.GameState.DEALING:
                break;
            case GameManager.GameState.BETTING:
                GetComponent<PlayerSetup>().playerUI.GetComponent<PlayerUI>().ShowBet(needToBet);
                break;
            case GameManager.GameState.PLAYING:
                GetComponent<PlayerSetup>().playerUI.GetComponent<PlayerUI>().ShowBet(false);
                break;
        }
    }

    public void InitializeBet(int bet)
    {
        if (player.isBot)
        {
            return;
        }
        if (!needToBet)
        {
            return;
        }
        // Clearing the flag before sending stops a second tap from sending another bid.
        needToBet = false;
        CmdBet(player.networkId, bet);
    }

    public void InitializeBotBet(int bet)
    {
        CmdBet(player.networkId, bet);
    }

    [Command]
    public void CmdBet(string playerNetworkId, int bet)
    {
        // The server check receives this object's netId as a string.
        Server.instance.GetComponent<ServerCheckBet>().CheckBet(netId.ToString(), bet);
    }

    public void Bet(int bet)
    {
        player.bet = bet;
    }
}
