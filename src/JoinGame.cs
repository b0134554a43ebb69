/*
 * Joins a random existing matchmaker room. JoinRoom lists up to 20 matches under the name filter
 * "test" and picks one at random. It asks the matchmaker to join that match, and on success starts
 * a client with the returned match info.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class JoinGame : MonoBehaviour 
{	
    private NetworkManager networkManager;

	// Use this for initialization
	void Start () 
    {
        networkManager = NetworkManager.singleton;
        if (networkManager.matchMaker == null)
        {
            networkManager.StartMatchMaker();
        }
	}

    public void JoinRoom()
    {
        GetRoomListAndJoin();
    }

    public void GetRoomListAndJoin()
    {
        if (networkManager.matchMaker == null)
            networkManager.StartMatchMaker();

        // The boolean asks the matchmaker to filter out private matches.
        networkManager.matchMaker.ListMatches(0, 20, "test", true, 0, 0, OnMatchList);
    }

    public void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
    {
        // A failed or empty listing silently stops the join; nothing is retried.
        if (!success || matchList == null || matchList.Count == 0)
            return;

        // The upper bound of the int Range is exclusive, so with 3 matches the index is 0, 1 or 2.
        int index = Random.Range(0, matchList.Count);
        JoinRoom(matchList[index]);
    }

    public void JoinRoom(MatchInfoSnapshot match)
    {
        // The result comes back through OnJoinedMatch; the coroutine starts right away alongside
        // it.
        networkManager.matchMaker.JoinMatch(match.networkId, "", "", "", 0, 0, OnJoinedMatch);
        StartCoroutine(WaitForJoin());
    }
         
    private IEnumerator WaitForJoin() {

        // Yields each frame until a client exists whose connection has a real id, meaning not -1.
        while (networkManager.client == null || networkManager.client.connection == null || networkManager.client.connection.connectionId == -1) {
            yield return null;
        }
    }

    private void OnJoinedMatch(bool success, string info, MatchInfo matchInfoData) {
        if (success) {
            // The client is started only after the matchmaker confirms the join.
            networkManager.StartClient(matchInfoData);
        } else {
            Debug.LogError("Join match failed");
        }
    }
}
