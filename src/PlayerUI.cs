/*
 * Drives the local player's table screen. Once the game leaves WAITING_FOR_PLAYERS, Update
 * refreshes all four seat panels every frame by walking nextPlayer from the bound player in the
 * order self, right, across, left, the same order PlayerMove uses for thrown cards. It also
 * forwards bet buttons to PlayerBet and the continue-with-bots choice to GameMaster. SetPlayer
 * must run before the first refresh, as PlayerSetup does in Start.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerUI : MonoBehaviour
{
    public GameObject self;
    public GameObject right;
    public GameObject across;
    public GameObject left;

    public GameObject continueWithBots;

    Player player;

    public GameObject betScreenPrefab;

    // The photo that loadImage last made for each image, destroyed with its texture when the next
    // one replaces it.
    Dictionary<Image, Sprite> photos = new Dictionary<Image, Sprite>();

    void Start()
    {
    }

    void Update()
    {
        if (GameManager.instance.gameState == GameManager.GameState.WAITING_FOR_PLAYERS)
        {
            return;
        }

        UpdatePlayerInfos();
    }

    public void SetPlayer(Player p)
    {
        player = p;
    }

    /// <summary>
    /// Replaces the sprite once the download finishes, destroying the photo it made before; the
    /// pivot is the bottom-left corner.
    /// </summary>
    IEnumerator loadImage(Image profilePhoto, string url)
    {
        // The yield waits for the download to finish before the texture is read.
        using (WWW www = new WWW(url))
        {
            yield return www;

            // Each read of www.texture makes a new texture, so it is read once.
            Texture2D texture = www.texture;
            Sprite photo;
            // The first load for an image finds no entry, so nothing is destroyed.
            if (photos.TryGetValue(profilePhoto, out photo))
            {
                Destroy(photo.texture);
                Destroy(photo);
            }
            // The new sprite is stored in the dictionary and set on the image in one assignment.
            profilePhoto.sprite = photos[profilePhoto] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        }
    }

    public void UpdatePlayerInfos()
    {
        // The label shows tricks won, then the bet, then the summed pointGain of the game's
        // scores. For example, 2 tricks won, a bet of 3 and point gains of 10 and 5 give "2/3 15".
        string textBet = player.winningTurnInRound.ToString() + "/" + player.bet.ToString() + " " + player.scoresInGame.Sum(item => item.pointGain);

        // This runs every frame, so a seat with an avatar URL starts a fresh download each frame,
        // and photos keeps only the latest sprite per image.
        if (player.playerAvatarUrl != string.Empty)
        {
            StartCoroutine(loadImage(self.transform.Find("ProfilePhoto").GetComponent<Image>(), player.playerAvatarUrl));
        }
        self.transform.Find("Name").GetComponent<Text>().text = player.playerName;
        self.transform.Find("Bet").GetComponent<Text>().text = textBet;

        // The same label and photo steps repeat for the next three seats.
        textBet = player.nextPlayer.winningTurnInRound.ToString() + "/" + player.nextPlayer.bet.ToString() + " " + player.nextPlayer.scoresInGame.Sum(item => item.pointGain);

        if (player.nextPlayer.playerAvatarUrl != string.Empty)
        {
            StartCoroutine(loadImage(right.transform.Find("ProfilePhoto").GetComponent<Image>(), player.nextPlayer.playerAvatarUrl));
        }
        right.transform.Find("Name").GetComponent<Text>().text = player.nextPlayer.playerName;
        right.transform.Find("Bet").GetComponent<Text>().text = textBet;

        textBet = player.nextPlayer.nextPlayer.winningTurnInRound.ToString() + "/" + player.nextPlayer.nextPlayer.bet.ToString() + " " + player.nextPlayer.nextPlayer.scoresInGame.Sum(item => item.pointGain);

        if (player.nextPlayer.nextPlayer.playerAvatarUrl != string.Empty)
        {
            StartCoroutine(loadImage(across.transform.Find("ProfilePhoto").GetComponent<Image>(), player.nextPlayer.nextPlayer.playerAvatarUrl));
        }
        across.transform.Find("Name").GetComponent<Text>().text = player.nextPlayer.nextPlayer.playerName;
        across.transform.Find("Bet").GetComponent<Text>().text = textBet;

        textBet = player.nextPlayer.nextPlayer.nextPlayer.winningTurnInRound.ToString() + "/" + player.nextPlayer.nextPlayer.nextPlayer.bet.ToString() + " " + player.nextPlayer.nextPlayer.nextPlayer.scoresInGame.Sum(item => item.pointGain);

        if (player.nextPlayer.nextPlayer.nextPlayer.playerAvatarUrl != string.Empty)
        {
            StartCoroutine(loadImage(left.transform.Find("ProfilePhoto").GetComponent<Image>(), player.nextPlayer.nextPlayer.nextPlayer.playerAvatarUrl));
        }
        left.transform.Find("Name").GetComponent<Text>().text = player.nextPlayer.nextPlayer.nextPlayer.playerName;
        left.transform.Find("Bet").GetComponent<Text>().text = textBet;        
    }

    public void UpdatePlayerMoving()
    {
    }

    public void ShowBet(bool toggle)
    {
        // Shows or hides the bet screen object, and PlayerBet calls this each frame during BETTING
        // and PLAYING.
        betScreenPrefab.SetActive(toggle);
    }

    public void Bet(int bet)
    {
        // PlayerBet drops the bid unless this seat needs to bet.
        player.GetComponent<PlayerBet>().InitializeBet(bet);
    }

    public void ContinueWithBots()
    {
        // The button is hidden after the flag is set, so it can be pressed only once.
        player.GetComponent<GameMaster>().continueWithBots = true;

        continueWithBots.gameObject.SetActive(false);
    }
}
