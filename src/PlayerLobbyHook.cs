/*
 * Lobby hook called for each player when the game scene loads on the server; it returns early on a
 * null lobby player.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerLobbyHook : LobbyHook
{
	public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
	{
		if (lobbyPlayer == null)
		{
			return;
		}

		LobbyPlayer localPlayer = lobbyPlayer.GetComponent<LobbyPlayer>();
	}
}
