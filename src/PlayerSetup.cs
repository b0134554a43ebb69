/*
 * Sets up each player object. Bots get no UI, a remote human has GameMaster disabled, and only the
 * local human gets a PlayerUI bound to its Player.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerSetup : NetworkBehaviour
{
	public GameObject playerUIPrefab;
	public GameObject playerUI;

    // Start is called before the first frame update
    void Start()
    {
		if (this.GetComponent<Player>().isBot)
		{
			return;
		}

		if (!isLocalPlayer)
		{
			this.GetComponent<GameMaster>().enabled = false;
			return;
		}

		playerUI = Instantiate(playerUIPrefab);
		playerUI.GetComponent<PlayerUI>().SetPlayer(GetComponent<Player>());
	}

    // Update is called once per frame
    void Update()
    {
		if (this.GetComponent<Player>().isBot)
		{
			return;
		}

		if (playerUI != null)
		{
			playerUI.GetComponent<PlayerUI>().UpdatePlayerMoving();
		}
	}

	public override void OnStartServer()
	{
		base.OnStartServer();
	}

	public override void OnStartClient()
	{
		base.OnStartClient();

		// Every client registers each player under its netId string, which is the id the RPCs pass
		// to GameManager.GetPlayer.
		string networkId = this.GetComponent<NetworkIdentity>().netId.ToString();
		
		Player player = this.GetComponent<Player>();
		player.networkId = networkId;

		GameManager.instance.RegisterPlayer(networkId, player);
	}
}
