/*
 * Singleton reached as Server.instance by the player scripts. Its ClientRpc methods run on every
 * client to set the game state, mark whose turn it is and hide played cards.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class Server : NetworkBehaviour
{
    public static Server instance = null;

	void Awake()
	{
		// A later instance logs and leaves the first in place.
		if (instance != null)
		{
			Debug.Log("Only one Server should be created.");
			return;
		}
		instance = this;
	}

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    [ClientRpc]
    public void RpcChangeGameState(GameManager.GameState newGameState)
    {
        GameManager.instance.gameState = newGameState;
    }

    [ClientRpc]
    public void RpcSetNext(string playerNetworkId)
    {
        // Only one seat keeps the flag: all registered players are cleared, then the named one is
        // set. The current state decides which flag is used, so a state change must reach clients
        // before this call, and other states change nothing.
        if (GameManager.instance.gameState == GameManager.GameState.BETTING)
        {
            foreach (KeyValuePair<string, Player> item in GameManager.instance.GetAllPlayers())
            {
                item.Value.GetComponent<PlayerBet>().needToBet = false;
            }
            GameManager.instance.GetPlayer(playerNetworkId).GetComponent<PlayerBet>().needToBet = true;
        }
        else if (GameManager.instance.gameState == GameManager.GameState.PLAYING)
        {
            foreach (KeyValuePair<string, Player> item in GameManager.instance.GetAllPlayers())
            {
                item.Value.GetComponent<PlayerMove>().needToMove = false;
            }
            GameManager.instance.GetPlayer(playerNetworkId).GetComponent<PlayerMove>().needToMove = true;
        }
    }

    [ClientRpc]
    public void RpcDestroyCard(string cardNetworkId, int effectId)
    {
        // Any effectId other than -1 hides the card at once, while -1 hides it after two seconds.
        // The card object stays, and only its renderers are turned off.
        if (effectId != -1)
        {
            foreach (MeshRenderer m in GameManager.instance.GetCard(cardNetworkId).GetComponentsInChildren<MeshRenderer>())
            {
                m.enabled = false;
            }
        }
        else
        {
            StartCoroutine(DestroyCard(cardNetworkId));
        }
    }

    IEnumerator DestroyCard(string cardNetworkId)
    {
        yield return new WaitForSeconds(2.0f);
        foreach (MeshRenderer m in GameManager.instance.GetCard(cardNetworkId).GetComponentsInChildren<MeshRenderer>())
        {
            m.enabled = false;
        }
    }
}
