/*
 * Plays for a bot seat. Each frame, Update checks the turn flags set by Server.RpcSetNext and asks
 * the server once per turn to choose a bid or a card. The card choice runs as a command on the
 * server and hands the card to PlayerMove, which sends it after a one-second delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerBot : NetworkBehaviour
{
    Player player;
    PlayerMove playerMove;
    PlayerBet playerBet;

    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
        playerMove = GetComponent<PlayerMove>();
        playerBet = GetComponent<PlayerBet>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!player.isBot)
        {
            return;
        }

        // Nothing to do unless it is this seat's turn to move or bid.
        if (!playerMove.needToMove & !playerBet.needToBet)
        {
            return;
        }

        if (playerMove.needToMove & GameManager.instance.gameState == GameManager.GameState.PLAYING)
        {
            // The flag is cleared before the command so later frames do not send it again, and a
            // move takes precedence when both flags are set.
            playerMove.needToMove = false;
            this.CmdBotMove();
        }
        else if (playerBet.needToBet & GameManager.instance.gameState == GameManager.GameState.BETTING)
        {
            playerBet.needToBet = false;
            this.CmdBotBet();
        }
    }

    [Command]
    void CmdBotMove()
    {
        ///////////////////////////// Algorithm /////////////////////////////

        Card botCard = null;

        if (GameManager.instance.cardsOnTable.Count == 0) //if we are first
        {
            botCard = player.cards[0]; //first throw the first card in hand
        }
        else
        {
            string requiredType = GameManager.instance.cardsOnTable[0].type;
            List<Card> cardsOfType = player.GetCardsOfType(requiredType);
            
            if (cardsOfType.Count != 0) //if we have it
            {
                // Detects a spade played on a trick led in another suit, in which case the first
                // card of the led suit is played without comparing values.
                bool sentSpade = false;
                foreach (Card c in GameManager.instance.cardsOnTable)
                {
                    if (c.type == "spades" & requiredType != "spades")
                    {
                        sentSpade = true;
                        break;
                    }
                }

                if (sentSpade) //if someone is spades
                {
                    botCard = cardsOfType[0];
                }
                else //nobody has spades
                {
                    // Otherwise the bot plays the first card of the led suit that beats the
                    // highest card of that suit on the table, or its first card of the suit if
                    // none does. For example, with hearts 9 and 12 on the table, bot hearts [5,
                    // 13] play 13. With [5, 10] neither beats 12, so at i = 1 the count check
                    // picks 5.
                    int maxValueOnType = 0;
                    foreach (Card c in GameManager.instance.cardsOnTable)
                    {
                        if (c.value > maxValueOnType & c.type == requiredType)
                        {
                            maxValueOnType = c.value;
                        }
                    }

                    for (int i = 0; i < cardsOfType.Count; i++)
                    {
                        if (cardsOfType[i].value > maxValueOnType)
                        {
                            botCard = cardsOfType[i];
                            break;
                        }
                        else
                        {
                            if (cardsOfType.Count == i + 1)
                            {
                                botCard = cardsOfType[0];
                            }
                        }
                    }
                }
            }
            else //if we don't have it
            {
                List<Card> spadesOfType = player.GetCardsOfType("spades");
                if (spadesOfType.Count == 0) //if we don't have spades
                {
                    Card cardSmallest = null;
                    // 99 starts above every dealt value, which runs from 2 to 14, so the first
                    // card always replaces it.
                    int cardSmallestValue = 99;
                    foreach (Card c in player.cards)
                    {
                        if (c.value < cardSmallestValue)
                        {
                            cardSmallest = c;
                            cardSmallestValue = c.value;
                        }
                    }
                    botCard = cardSmallest; //throw cheap card from your hand
                }
                else //we have spades
                {
                    botCard = spadesOfType[0];
                }
            }
        }

        GetComponent<PlayerMove>().InitializeBotMove(botCard);
    }

    [Command]
    public void CmdBotBet()
    {
        // Bots always bid 1.
        GetComponent<PlayerBet>().InitializeBotBet(1);
    }
}
