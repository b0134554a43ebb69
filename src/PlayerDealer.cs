using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds a card prefab reference and has no behaviour.
/// </summary>
public class PlayerDealer : NetworkBehaviour
{
    [SerializeField] GameObject cardPrefab;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
