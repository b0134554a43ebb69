/*
 * Joins a random online match: JoinRoom starts the lobby manager's matchmaker and requests a match
 * list, OnMatchList picks one entry at random, and the overload passes its network id to
 * JoinMatch, with the lobby manager's OnMatchJoined handling the outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking.Match;

public class LobbyMainMenu : MonoBehaviour
{
    public LobbyManager lobbyManager;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void JoinRoom()
    {
        lobbyManager.StartMatchMaker();
        lobbyManager.matchMaker.ListMatches(0, 20, "", true, 0, 0, OnMatchList);
    }

    public void OnMatchList(bool success,string extendedInfo,List<MatchInfoSnapshot> matchList)
    {
        if (!success)
            return;
        // A failed, missing or empty list ends the attempt with no join.
        if (matchList == null || matchList.Count == 0)
            return;
        // The integer overload excludes the upper bound, so five matches give an index from 0 to
        // 4.
        int random = Random.Range(0, matchList.Count);
        JoinRoom(matchList[random]);
    }

    public void JoinRoom(MatchInfoSnapshot match)
    {
        lobbyManager.matchMaker.JoinMatch(match.networkId, "", "", "", 0, 0, lobbyManager.OnMatchJoined);
    }
}
