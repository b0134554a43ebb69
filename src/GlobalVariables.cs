/*
 * Keeps the local player's name and avatar across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalVariables : MonoBehaviour
{
    public string localPlayerName;
    public string localPlayerAvatar;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
