/*
 * Holds one seat's network identity, hand and round state. At Start a bot names itself "BOT" with
 * an empty avatar URL, and a local human sends its stored name and avatar through commands; the
 * SyncVar hooks then write those fields. DrawCard files each card into its suit list in ascending
 * value, rebuilds cards in the order hearts, clubs, diamonds, spades, and fans the hand out once a
 * human holds 13 cards. RemoveFromHand takes a card out of cards and out of its suit list by
 * networkId. BotBehalf gives a bot the same list objects as the player it replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player : NetworkBehaviour {

	public string networkId;
	public int connectionId;
	[SyncVar (hook = "OnPlayerName")]
	public string playerName;
	[SyncVar (hook = "OnPlayerAvatarUrl")]
	public string playerAvatarUrl;
	public bool isBot;
	public Player nextPlayer;
	public List<Card> cards = new List<Card>();
	public List<Card> hearts = new List<Card>();
	public List<Card> clubs = new List<Card>();
	public List<Card> diamonds = new List<Card>();
	public List<Card> spades = new List<Card>();
	[SerializeField] private GameObject cardPrefab;
	public int bet;
	public int winningTurnInRound;
	public List<ScoreDetail> scoresInGame = new List<ScoreDetail>(); 

	/// <summary>
	/// Registers this object as the local player in GameManager.
	/// </summary>
	public override void OnStartLocalPlayer()
	{
		GameManager.instance.localPlayer = this;
	}

	#region client
	// Use this for initialization
	void Start ()
	{
		// Bots are checked first, so a bot never sends the stored local name.
		if (isBot)
		{
			CmdPlayerNameChanged("BOT");
			CmdPlayerAvatarUrlChanged(string.Empty);
		}
		else if (isLocalPlayer)
		{
			CmdPlayerNameChanged(GameObject.Find("GlobalVariablesGO").GetComponent<GlobalVariables>().localPlayerName);
			CmdPlayerAvatarUrlChanged(GameObject.Find("GlobalVariablesGO").GetComponent<GlobalVariables>().localPlayerAvatar);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isLocalPlayer)
			return;
		
		switch (GameManager.instance.gameState)
		{
			case GameManager.GameState.WAITING_FOR_PLAYERS:
			break;
			case GameManager.GameState.DEALING:
			break;
			case GameManager.GameState.BETTING:
			break;
			case GameManager.GameState.PLAYING:
			break;
		}
	}

	/// <summary>
	/// The lists are assigned by reference, so this player and p share them, and a change made
	/// through either one shows in both.
	/// </summary>
	public void BotBehalf(Player p)
	{
		nextPlayer = p.nextPlayer;
		cards = p.cards;
		hearts = p.hearts;
		clubs = p.clubs;
		diamonds = p.diamonds;
		spades = p.spades;
		bet = p.bet;
		winningTurnInRound = p.winningTurnInRound;
		scoresInGame = p.scoresInGame;
	}

	public void DrawCard(Card c)
	{
		// Other clients' copies of a human player skip sorting, so their lists stay empty.
		if (isBot || isLocalPlayer)
		{
			// If the suit is not one of the four names, list stays this spare list, so the card
			// reaches no suit list and is left out of cards.
			List<Card> list = new List<Card>();
			switch (c.type)
			{
				case "hearts":
				list = hearts;
				break;
				case "clubs":
				list = clubs;
				break;
				case "diamonds":
				list = diamonds;
				break;
				case "spades":
				list = spades;
				break;
			}
			if (list.Count == 0)
				list.Add(c);
			else
			{
				// Insertion example: with values [3, 7, 9] and a new 8, indexes 0 and 1 are lower,
				// and at index 2 the 9 is not lower, so the 8 goes in there, giving [3, 7, 8, 9].
				// A new 10 finds every value lower and is appended at the last index. An equal
				// value is placed before the existing card.
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].value < c.value)
					{
						if (i == list.Count - 1)
						{
							list.Add(c);
							break;
						}
					}
					else
					{
						list.Insert(i, c);
						break;
					}
				}
			}
			// Rebuilt from scratch so cards always follows the suit order and each suit's sorted
			// order.
			cards = new List<Card>();
			hearts.ForEach(delegate(Card p) { cards.Add(p); });
			clubs.ForEach(delegate(Card p) { cards.Add(p); });
			diamonds.ForEach(delegate(Card p) { cards.Add(p); });
			spades.ForEach(delegate(Card p) { cards.Add(p); });
			
			if (cards.Count == 13 && !isBot)
			{
				OpenHand();
			}
		}	
	}

	[Command]
	public void CmdLog(string playerNetworkId, string text)
	{
		Debug.Log(playerNetworkId + ": " + text);
	}

	public void OpenHand()
	{
		for (int i = 0; i < cards.Count; i++)
		{
			// The angle runs from +0.2857 times the count down to -0.2857 times the count. With 13
			// cards, card 0 gets about +3.71 degrees, card 6 gets 0 and card 12 gets about -3.71.
			float angle = Mathf.Lerp(0.2857143f * cards.Count, -0.2857143f * cards.Count, i / (cards.Count - 1f));
			// Each card gets its own depth, from -0.01 for the first card to -0.13 for the
			// thirteenth.
			cards[i].transform.position = new Vector3(0, -2.5f, i * -0.01f - 0.01f);
			cards[i].transform.rotation = Quaternion.identity;
			cards[i].transform.localScale = new Vector3(8f, 8f, 8f);
			// Rotating about a pivot 100 units below spreads the cards along a wide arc instead of
			// turning each one in place.
			cards[i].transform.RotateAround (new Vector3 (0.0f, -100.0f, 0.0f), new Vector3 (0.0f, 0.0f, 1.0f), angle);
			cards[i].GetComponent<Renderer>().material.mainTexture = cards[i].frontTexture;
			foreach (MeshRenderer mr in cards[i].GetComponentsInChildren<MeshRenderer>())
				mr.enabled = true;
		}
	}

	/// <summary>
	/// Removes only the first card whose networkId matches, from both cards and the suit list. If
	/// nothing matches, the lists stay unchanged.
	/// </summary>
	public void RemoveFromHand(Card c)
	{
		for (int j = 0; j < cards.Count; j++)
		{
			if (cards[j].networkId == c.networkId)
			{
				cards.RemoveAt(j);
				break; 
			}
		}
		switch (c.type)
		{
			case "hearts":
			for (int j = 0; j < hearts.Count; j++)
			{
				if (hearts[j].networkId == c.networkId)
				{
					hearts.RemoveAt(j);
					break;
				}
			}
			break;
			case "clubs":
			for (int j = 0; j < clubs.Count; j++)
			{
				if (clubs[j].networkId == c.networkId)
				{
					clubs.RemoveAt(j);
					break;
				}
			}
			break;
			case "diamonds":
			for (int j = 0; j < diamonds.Count; j++)
			{
				if (diamonds[j].networkId == c.networkId)
				{
					diamonds.RemoveAt(j);
					break;
				}
			}
			break;
			case "spades":
			for (int j = 0; j < spades.Count; j++)
			{
				if (spades[j].networkId == c.networkId)
				{
					spades.RemoveAt(j);
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Returns the player's own list, so changes to it change the hand. An unknown suit gives null.
	/// </summary>
	public List<Card> GetCardsOfType(string type)
	{
		switch (type)
		{
			case "hearts":
			return hearts;
			case "clubs":
			return clubs;
			case "diamonds":
			return diamonds;
			case "spades":
			return spades;
		}
		return null;
	}
	
	/// <summary>
	/// Each call adds one, and nothing in this class resets the count.
	/// </summary>
	public void WinTurn()
	{
		winningTurnInRound++;
	}

	/// <summary>
	/// Runs on the server, and the SyncVar carries the new name to every client.
	/// </summary>
	[Command]
	public void CmdPlayerNameChanged(string name)
	{
		playerName = name;
	}

	[Command]
	public void CmdPlayerAvatarUrlChanged(string avatarUrl)
	{
		playerAvatarUrl = avatarUrl;
	}

	#endregion
	
	#region server

	/// <summary>
	/// Because the hook takes the place of the automatic assignment, the field is set here.
	/// </summary>
	public void OnPlayerName(string name)
	{
		playerName = name;
	}

	public void OnPlayerAvatarUrl(string avatarUrl)
	{
		playerAvatarUrl = avatarUrl;
	}

	#endregion
}
