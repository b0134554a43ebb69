/*
 * Plays a card for one player. A local human's card goes through InitializeMove and a bot's
 * through InitializeBotMove after a one-second delay, and both reach the server as CmdMove for
 * ServerCheckMove to judge. Move then shows the played card on a client, placed by the seat's
 * position relative to that client's local player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerMove : NetworkBehaviour 
{
    Player player;

    public bool needToMove;
    
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        if (player.isBot)
        {
            return;
        }
    }

    public void InitializeMove(Card c)
    {
        if (player.isBot)
        {
            return;
        }
        if (!needToMove)
        {
            return;
        }
        // Cleared before sending, so a second tap in the same turn is dropped.
        needToMove = false;
        CmdMove(player.networkId, c.networkId);
    }

    public void InitializeBotMove(Card c)
    {
        StartCoroutine(BotMoveWithDelay(c));
    }

    /// <summary>
    /// There is no needToMove check here, because PlayerBot clears that flag before choosing the
    /// card.
    /// </summary>
    IEnumerator BotMoveWithDelay(Card c)
    {
        yield return new WaitForSeconds(1.0f);
        this.CmdMove(player.networkId, c.networkId);
    }

    [Command]
    public void CmdMove(string playerNetworkId, string cardNetworkId)
    {
        Server.instance.GetComponent<ServerCheckMove>().CheckMove(netId.ToString(), cardNetworkId);
    }

    public void Move(string playerNetworkId, string cardNetworkId)
    {
        Card c = GameManager.instance.GetCard(cardNetworkId);

        int i = 0;

        // Seats are found by walking nextPlayer from the local player: self at the bottom, then
        // right, across and left, and i tells Card.Throw which seat threw. A player that matches
        // none keeps its position, and i stays 0.
        if (GameManager.instance.GetPlayer(playerNetworkId) == GameManager.instance.localPlayer) //self
        {
            c.transform.position = new Vector3(0f, -5f, -3f);
            i = 0;
        }
        else if (GameManager.instance.GetPlayer(playerNetworkId) == GameManager.instance.localPlayer.nextPlayer) //player on right
        {
            c.transform.position = new Vector3(5f, 0f, -3f);
            i = 1;
        }
        else if (GameManager.instance.GetPlayer(playerNetworkId) == GameManager.instance.localPlayer.nextPlayer.nextPlayer) //player across
        {
            c.transform.position = new Vector3(0f, 5f, -3f);
            i = 2;
        }
        else if (GameManager.instance.GetPlayer(playerNetworkId) == GameManager.instance.localPlayer.nextPlayer.nextPlayer.nextPlayer) //player on left
        {
            c.transform.position = new Vector3(-5f, 0f, -3f);
            i = 3;
        }

        // Shows the card's front texture and re-enables every child renderer that
        // Server.RpcDestroyCard turns off.
        c.GetComponent<MeshRenderer>().material.mainTexture = c.frontTexture;

        foreach (MeshRenderer m in c.GetComponentsInChildren<MeshRenderer>())
        {
            m.enabled = true;
        }

        c.Throw(i);

        player.RemoveFromHand(c);
    }
}
