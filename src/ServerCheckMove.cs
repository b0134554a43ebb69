using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The server's check of moves, on the Server object. A card from the hand of the seat whose turn
/// it is, while PLAYING, that follows the led suit when the hand holds it, is played on every client
/// and the turn passes on; any other move is refused and that seat is asked again. Four cards make a
/// trick: the highest spade wins, else the highest card of the led suit, and the winner leads. After
/// the last trick every seat's round is scored and the next round is dealt.
/// </summary>
public class ServerCheckMove : NetworkBehaviour
{
    Player turn;

    public void StartPlaying(Player leader)
    {
        turn = leader;
        Server.instance.RpcSetNext(turn.networkId);
    }

    public void CheckMove(string playerNetworkId, string cardNetworkId)
    {
        if (GameManager.instance.gameState != GameManager.GameState.PLAYING)
        {
            return;
        }

        List<Card> hand = GameManager.instance.GetPlayerCards(turn.networkId);
        List<Card> table = GameManager.instance.cardsOnTable;
        Card card = hand.Find(c => c.networkId == cardNetworkId);
        if (playerNetworkId != turn.networkId || card == null
            || (table.Count > 0 && card.type != table[0].type && hand.Exists(c => c.type == table[0].type)))
        {
            Server.instance.RpcSetNext(turn.networkId);
            return;
        }

        RpcMove(playerNetworkId, cardNetworkId);
        turn = turn.nextPlayer;
        if (table.Count < 4)
        {
            Server.instance.RpcSetNext(turn.networkId);
            return;
        }

        Card best = table[0];
        foreach (Card c in table)
        {
            if (c.type == best.type ? c.value > best.value : c.type == "spades")
            {
                best = c;
            }
        }
        foreach (Card c in table)
        {
            Server.instance.RpcDestroyCard(c.networkId, -1);
        }
        turn = GameManager.instance.GetPlayer(best.playerNetworkId);
        RpcWinTurn(turn.networkId);

        if (GameManager.instance.GetPlayerCards(turn.networkId).Count > 0)
        {
            Server.instance.RpcSetNext(turn.networkId);
            return;
        }

        RpcScoreRound();
        Server.instance.RpcChangeGameState(GameManager.GameState.DEALING);
    }

    [ClientRpc]
    public void RpcMove(string playerNetworkId, string cardNetworkId)
    {
        Card card = GameManager.instance.GetCard(cardNetworkId);
        GameManager.instance.GetPlayer(playerNetworkId).GetComponent<PlayerMove>().Move(playerNetworkId, cardNetworkId);
        GameManager.instance.cardsOnTable.Add(card);
        GameManager.instance.UnregisterPlayerCard(playerNetworkId, card);
    }

    [ClientRpc]
    public void RpcWinTurn(string playerNetworkId)
    {
        GameManager.instance.GetPlayer(playerNetworkId).WinTurn();
        GameManager.instance.cardsOnTable.Clear();
    }

    /// <summary>
    /// A made bet gains 10 x bet plus one point a bag (trick over the bet); a missed one loses
    /// 10 x bet. Bets and tricks then start again from nothing.
    /// </summary>
    [ClientRpc]
    public void RpcScoreRound()
    {
        foreach (Player p in GameManager.instance.GetAllPlayers().Values)
        {
            ScoreDetail score = new ScoreDetail();
            score.bet = p.bet;
            score.score = p.winningTurnInRound;
            if (score.score >= score.bet)
            {
                score.bag = score.score - score.bet;
                score.pointGain = 10 * score.bet + score.bag;
            }
            else
            {
                score.pointGain = -10 * score.bet;
            }
            p.scoresInGame.Add(score);
            p.bet = 0;
            p.winningTurnInRound = 0;
        }
        GameManager.instance.betsOnTable.Clear();
    }
}
