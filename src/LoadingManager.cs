using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;


public class LoadingManager : MonoBehaviour {

	public GlobalVariables globalVariables;
	public Text errorLoadingText;

	// Use this for initialization
	void Start () {

		// Never let the phone sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Play Games must be configured and activated before SignIn reads
        // PlayGamesPlatform.Instance.
        PlayGamesClientConfiguration config = new
       PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();

        SignIn();

    }

    private void SignIn()
    {
        // Scene 1 is loaded only from the success callback below, not on this already-signed-in
        // branch.
        if (!PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Sign in with Play Game Services, showing the consent dialog
            // by setting the second parameter to isSilent=false.
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    // Stored before the scene change, because lobby and game players read these
                    // values from GlobalVariables in their Start.
                    globalVariables.localPlayerName = PlayGamesPlatform.Instance.localUser.userName;
                    globalVariables.localPlayerAvatar = PlayGamesPlatform.Instance.GetUserImageUrl();
                    StartCoroutine(LoadNewScene());
                }
                else
                {
                    errorLoadingText.text = "Cannot sign-in to Google";
                    errorLoadingText.gameObject.SetActive(true);
                }
            }, false);
        }
        else
        {
            Debug.Log("We're already signed in");
        }
    }

    IEnumerator LoadNewScene()
    {
        // The loading screen stays up at least three seconds, and then build-index scene 1 is
        // loaded.
        yield return new WaitForSeconds(3f);
        // Start a load operation for the next level
        AsyncOperation async = SceneManager.LoadSceneAsync(1);
        // While the asynchronous operation to load the new level is not yet complete, continue waiting until it's done
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
