/*
 * Abstract base with one empty virtual callback, taking a manager and two player objects, for
 * subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;

public abstract class LobbyHook : MonoBehaviour
{
    public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
    { }
}
