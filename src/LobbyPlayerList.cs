/*
 * Start stores this component in the static _instance, and AddPlayer reparents each player's entry
 * under the list content and counts it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LobbyPlayerList : MonoBehaviour
{
    public RectTransform playerListContentTransform;
    public int noOfPlayersConnected;
    public static LobbyPlayerList _instance = null;

    // Use this for initialization
    void Start ()
    {
        _instance = this;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void AddPlayer(LobbyPlayer player)
    {
        // False keeps the entry's local layout values instead of its world position.
        player.transform.SetParent(playerListContentTransform, false);
        noOfPlayersConnected += 1;
    }
}
