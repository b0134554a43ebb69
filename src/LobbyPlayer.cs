/*
 * Shows one player's slot in the network lobby. The owning client sends its stored name and avatar
 * URL to the server through commands, and the server sets SyncVars whose hooks update the name
 * label and start an avatar download on each client. The join button reflects the ready state, and
 * once more than three players are connected the local player sends its ready message. Each
 * downloaded avatar replaces the previous sprite, which is destroyed along with its texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class LobbyPlayer : NetworkLobbyPlayer {

	[SyncVar (hook = "OnPlayerAvatarUrlString")]
	public string playerAvatarUrlString;
	[SyncVar (hook = "OnPlayerNameString")]
	public string playerNameString;
	public Image playerAvatar;
	public Text playerName; 
	public GameObject ContinueWithBotsButton;
	// The avatar that loadImage last made, destroyed with its texture when the next one replaces it.
	Sprite avatarSprite;

	// Use this for initialization
	void Start () {
		// Only the owning client sends commands; every other copy of this player gets the values
		// through the SyncVars.
		if (isLocalPlayer)
		{
			CmdPlayerNameStringChanged(GameObject.Find("GlobalVariablesGO").GetComponent<GlobalVariables>().localPlayerName);
			CmdPlayerAvatarUrlStringChanged(GameObject.Find("GlobalVariablesGO").GetComponent<GlobalVariables>().localPlayerAvatar);
		}
	}

	// Update is called once per frame
	void Update () {
		// This runs every frame, so with four or more players connected the ready message is sent
		// again on each frame.
		if (LobbyPlayerList._instance.noOfPlayersConnected > 3 && isLocalPlayer)
			SendReadyToBeginMessage();
	}

	/// <summary>
	/// When ready, the button reads READY and is locked. When not ready, the local player sees JOIN
	/// and can press it, while other players' slots show "..." and stay locked.
	/// </summary>
	public override void OnClientReady(bool readyState)
	{
		if (readyState)
		{
			var text = ContinueWithBotsButton.GetComponentInChildren<Text>();
			text.text = "READY";
			text.color = Color.red;
			ContinueWithBotsButton.GetComponent<Button>().interactable = false;
		}
		else
		{
			var text = ContinueWithBotsButton.GetComponentInChildren<Text>();
			text.text = isLocalPlayer ? "JOIN" : "...";
			text.color = Color.white;
			ContinueWithBotsButton.GetComponent<Button>().interactable = isLocalPlayer;
		}
	}

	public override void OnStartLocalPlayer()
	{
		base.OnStartLocalPlayer();
		ContinueWithBotsButton.GetComponentInChildren<Text>().text = "JOIN";
		ContinueWithBotsButton.GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Both hooks are run directly so the label and avatar show the values held at this point, not
	/// only values that change later.
	/// </summary>
	public override void OnClientEnterLobby()
	{
		base.OnClientEnterLobby();
		LobbyPlayerList._instance.AddPlayer(this);
		if (isLocalPlayer)
		{
			ContinueWithBotsButton.GetComponentInChildren<Text>().text = "JOIN";
			ContinueWithBotsButton.GetComponent<Button>().interactable = true;
		}
		else
		{
			ContinueWithBotsButton.GetComponentInChildren<Text>().text = "...";
			ContinueWithBotsButton.GetComponent<Button>().interactable = false;
		}
		OnPlayerNameString(playerNameString);
		OnPlayerAvatarUrlString(playerAvatarUrlString);
	}

	public void ContinueWithBots()
	{
		SendReadyToBeginMessage();
	}


	/// <summary>
	/// Runs on the server. Setting the SyncVar there sends the value to the clients, which then run
	/// OnPlayerNameString.
	/// </summary>
	[Command]
	public void CmdPlayerNameStringChanged(string name)
	{
		playerNameString = name;
	}

	[Command]
	public void CmdPlayerAvatarUrlStringChanged(string avatarUrl)
	{
		playerAvatarUrlString = avatarUrl;
	}

	/// <summary>
	/// A SyncVar hook takes the place of the automatic assignment, so the hook has to store the
	/// value itself.
	/// </summary>
	public void OnPlayerNameString(string name)
	{
		playerNameString = name;
		playerName.text = playerNameString;
	}

	public void OnPlayerAvatarUrlString(string avatarUrl)
	{
		playerAvatarUrlString = avatarUrl;
		// Only absolute http or https URLs start a download. An empty URL or any other scheme
		// keeps the current sprite.
		if (!string.IsNullOrEmpty(playerAvatarUrlString) && IsWebUrl(playerAvatarUrlString))
			StartCoroutine (loadImage());
	}

	private static bool IsWebUrl(string url)
	{
		System.Uri uri;
		return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri)
			&& (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
	}

	/// <summary>
	/// Waits for the download to finish, then builds a sprite that covers the whole texture, with
	/// its pivot at the bottom-left corner (0, 0).
	/// </summary>
	IEnumerator loadImage()
	{
		using (WWW www = new WWW(playerAvatarUrlString))
		{
			yield return www;
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			if (avatarSprite != null)
			{
				Destroy(avatarSprite.texture);
				Destroy(avatarSprite);
			}
			playerAvatar.sprite = avatarSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
		}
	}
}
