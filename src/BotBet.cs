using UnityEngine;

/// <summary>
/// Empty component with no betting behaviour yet.
/// </summary>
public class BotBet : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
