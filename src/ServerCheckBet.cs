using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The server's check of bets, on the Server object. A bet of 0 to 13 from the seat whose turn it
/// is, while BETTING, is recorded on every client and the turn passes on; any other bet is refused
/// and that seat is asked again. After the fourth bet the first bettor leads the play.
/// </summary>
public class ServerCheckBet : NetworkBehaviour
{
    Player turn;

    public void StartBetting(Player firstBettor)
    {
        turn = firstBettor;
        Server.instance.RpcChangeGameState(GameManager.GameState.BETTING);
        Server.instance.RpcSetNext(turn.networkId);
    }

    public void CheckBet(string playerNetworkId, int bet)
    {
        if (GameManager.instance.gameState != GameManager.GameState.BETTING)
        {
            return;
        }

        if (playerNetworkId != turn.networkId || bet < 0 || bet > 13)
        {
            Server.instance.RpcSetNext(turn.networkId);
            return;
        }

        RpcBet(playerNetworkId, bet);
        // After four bets the turn is back at the first bettor, who leads.
        turn = turn.nextPlayer;
        if (GameManager.instance.betsOnTable.Count < 4)
        {
            Server.instance.RpcSetNext(turn.networkId);
            return;
        }

        Server.instance.RpcChangeGameState(GameManager.GameState.PLAYING);
        GetComponent<ServerCheckMove>().StartPlaying(turn);
    }

    [ClientRpc]
    public void RpcBet(string playerNetworkId, int bet)
    {
        GameManager.instance.GetPlayer(playerNetworkId).GetComponent<PlayerBet>().Bet(bet);
        GameManager.instance.betsOnTable.Add(bet);
    }
}
