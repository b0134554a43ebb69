using UnityEngine;

/// <summary>
/// Empty component with no move behaviour yet.
/// </summary>
public class BotMove : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
