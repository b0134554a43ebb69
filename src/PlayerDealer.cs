using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Deals on the host's own player: when the state is DEALING it shuffles a deck of 52, spawns a copy
/// of the card prefab for each card and tells every client the card's type, value and owner. Then
/// betting starts, with the seat after the dealer in the first round and the seat after the last
/// round's first bettor in each later round.
/// </summary>
public class PlayerDealer : NetworkBehaviour
{
    [SerializeField] GameObject cardPrefab;

    Player firstBettor;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isLocalPlayer || !isServer || GameManager.instance.gameState != GameManager.GameState.DEALING)
        {
            return;
        }

        string[] types = { "hearts", "clubs", "diamonds", "spades" };
        List<int> deck = new List<int>();
        for (int i = 0; i < 52; i++)
        {
            deck.Add(i);
        }
        for (int i = deck.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int swap = deck[i];
            deck[i] = deck[j];
            deck[j] = swap;
        }

        firstBettor = firstBettor == null ? GetComponent<Player>().nextPlayer : firstBettor.nextPlayer;
        Player seat = firstBettor;
        foreach (int c in deck)
        {
            GameObject card = Instantiate(cardPrefab);
            // A human seat owns its cards, so that its taps pass Card.OnMouseDown's authority check.
            if (seat.isBot)
            {
                NetworkServer.Spawn(card);
            }
            else
            {
                NetworkServer.SpawnWithClientAuthority(card, seat.connectionToClient);
            }
            // Values run from 2 to 14, the ace high.
            RpcDealCard(card.GetComponent<Card>().networkId, types[c / 13], c % 13 + 2, seat.networkId);
            seat = seat.nextPlayer;
        }

        Server.instance.GetComponent<ServerCheckBet>().StartBetting(firstBettor);
    }

    [ClientRpc]
    public void RpcDealCard(string cardNetworkId, string type, int value, string playerNetworkId)
    {
        Card card = GameManager.instance.GetCard(cardNetworkId);
        card.type = type;
        card.value = value;
        card.playerNetworkId = playerNetworkId;
        GameManager.instance.RegisterPlayerCard(playerNetworkId, card);
        GameManager.instance.GetPlayer(playerNetworkId).DrawCard(card);
    }
}
