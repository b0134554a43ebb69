/*
 * Hosts a matchmaker room. Start makes sure the NetworkManager singleton's matchmaker is running,
 * SetRoomName stores the name, and CreateRoom requests a match of roomSize seats. OnMatchCreate
 * listens on port 7777 and starts the host with the returned match info, or logs the failure.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class HostGame : MonoBehaviour 
{
    [SerializeField]
    private uint roomSize = 4;

    private string roomName;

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

    public void SetRoomName (string _name)
    {
        roomName = _name;
    }

    public void CreateRoom()
    {
        // Uses the name from SetRoomName; if that was never called, the name is null.
        networkManager.matchMaker.CreateMatch(roomName, roomSize, true, "", "", "", 0, 0, OnMatchCreate);
    }

    private void OnMatchCreate(bool success, string info, MatchInfo matchInfoData) {
        if (success && matchInfoData != null) {
            NetworkServer.Listen(matchInfoData, 7777);
            NetworkManager.singleton.StartHost(matchInfoData);
        } else {
            Debug.LogError("Create match failed : " + success + ", " + info);
        }
    }

}
