/*
 * Drives the card game end to end through its scenes, calling what the UI would call: bets go
 * through the HUD and card taps send OnMouseDown. Program.Run is given a condition to wait for, or
 * a false condition and a count when the test only needs time to pass. Helpers build on each
 * other: Enter reaches the game scene with bots, Table goes on until the local seat must bet, and
 * Hand replaces a seat's cards so a trick can be scripted. Every test shares static singletons, so
 * each starts by clearing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/JOBS.md, then the rules they rest on; each from a clean engine, through
/// the scenes that example/ builds, tapping as its player does.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test and stops one
    /// test's singletons from being found by the next.
    /// </summary>
    public GameTests()
    {
        Engine.Reset();
        GameManager.instance = null;
        GameManager.gameMaster = null;
        Server.instance = null;
        LobbyManager.s_Singleton = null;
        LobbyPlayerList._instance = null;
        // Gives sign-in an account name; the no-account test overrides it with an empty value.
        Environment.SetEnvironmentVariable("PLAY_GAMES_USER", "Ann");
        Scenes.Register();
    }

    /// <summary>
    /// The four seats are reached by following nextPlayer from the local player, so Left.nextPlayer
    /// comes back to Local.
    /// </summary>
    static Player Local => GameManager.instance.localPlayer;
    static Player Right => Local.nextPlayer;
    static Player Across => Local.nextPlayer.nextPlayer;
    static Player Left => Local.nextPlayer.nextPlayer.nextPlayer;
    /// <summary>
    /// Only the local player's setup carries a playerUI; bot seats have none.
    /// </summary>
    static PlayerUI Hud => Local.GetComponent<PlayerSetup>().playerUI.GetComponent<PlayerUI>();

    /// <summary>Signs in, hosts "test" and continues with bots, up to the game player's start.</summary>
    static void Enter()
    {
        Assert.True(Program.SignIn());
        Program.Host("test").ContinueWithBots();
        // The null-conditional guards the frames before the game scene has made a GameManager.
        Assert.True(Program.Run(() => GameManager.instance?.localPlayer != null));
    }

    /// <summary>Up to the local seat's bet, which the bots' bets come before.</summary>
    static void Table()
    {
        Enter();
        // At this point the three bots have already bet and the state is BETTING.
        Assert.True(Program.Run(() => Local.GetComponent<PlayerBet>().needToBet));
    }

    /// <summary>
    /// Goes through the HUD, the same path as the bet panel.
    /// </summary>
    static void Bet(int bet) => Hud.Bet(bet);

    /// <summary>Card objects spawned for these cards ("hearts 10"), owned by the seat if any.</summary>
    static List<Card> Cards(Player owner, params string[] cards)
    {
        // Each text is split on its space into suit and value; int.Parse throws if the value part
        // isn't a number.
        return cards.Select(text =>
        {
            GameObject card = UnityEngine.Object.Instantiate(Scenes.cardPrefab);
            // With no owner the card is spawned with a null connection and a null playerNetworkId,
            // as the table cards in the later tests are.
            NetworkServer.SpawnWithClientAuthority(card, owner?.connectionToClient);
            Card c = card.GetComponent<Card>();
            c.type = text.Split(' ')[0];
            c.value = int.Parse(text.Split(' ')[1]);
            c.playerNetworkId = owner?.networkId;
            return c;
        }).ToList();
    }

    /// <summary>Gives the seat exactly these cards, dealt through the dealer's own call.</summary>
    static List<Card> Hand(Player p, params string[] cards)
    {
        // The hand is copied first because RemoveFromHand changes p.cards while it is being looped
        // over.
        foreach (Card c in p.cards.ToList())
        {
            p.RemoveFromHand(c);
            // Also drops the card from the GameManager's record, so GetPlayerCards holds only the
            // new hand.
            GameManager.instance.UnregisterPlayerCard(p.networkId, c);
        }
        List<Card> hand = Cards(p, cards);
        // Every card is sent through the local dealer's RPC with the seat's networkId, so it
        // reaches p by the dealing path.
        hand.ForEach(c => Local.GetComponent<PlayerDealer>().RpcDealCard(c.networkId, c.type, c.value, p.networkId));
        return hand;
    }

    /// <summary>
    /// Sends the message a mouse click on the card would trigger.
    /// </summary>
    static void Tap(Card c) => c.gameObject.SendMessage("OnMouseDown");

    /// <summary>
    /// Looks up a named child of a HUD seat and reads its Text.
    /// </summary>
    static string Text(GameObject seat, string child) => seat.transform.Find(child).GetComponent<Text>().text;

    [Fact]
    public void SignInLoadsTheLobbyWithTheAccountName()
    {
        Assert.True(Program.SignIn());
        // Sign-in leaves at least three seconds of game time behind it.
        Assert.True(Time.time >= 3f);
        Assert.Equal("Ann", GameObject.Find("GlobalVariablesGO").GetComponent<GlobalVariables>().localPlayerName);
    }

    [Fact]
    public void SignInWithNoAccountShowsTheErrorAndStays()
    {
        // An empty account name makes sign-in fail and keeps scene 0 open with the error shown.
        Environment.SetEnvironmentVariable("PLAY_GAMES_USER", "");
        Assert.False(Program.SignIn());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Cannot sign-in to Google", GameObject.Find("ErrorText").GetComponent<Text>().text);
    }

    [Fact]
    public void HostingPutsTheHostInTheLobbyList()
    {
        Assert.True(Program.SignIn());
        LobbyPlayer host = Program.Host("test");
        Assert.Single(LobbyPlayerList._instance.playerListContentTransform.GetComponentsInChildren<LobbyPlayer>());
        Assert.Equal(1, LobbyPlayerList._instance.noOfPlayersConnected);
        Assert.Equal("Ann", host.playerName.text);
        // Before continuing, the host's button reads JOIN.
        Assert.Equal("JOIN", host.ContinueWithBotsButton.GetComponentInChildren<Text>().text);
        // A new avatar replaces the last one, which is destroyed with its texture.
        host.CmdPlayerAvatarUrlStringChanged("http://localhost/a.png");
        // The condition never holds, so the run only lasts for its count and gives the avatar time
        // to load.
        Program.Run(() => false, 2);
        Sprite first = host.playerAvatar.sprite;
        host.CmdPlayerAvatarUrlStringChanged("http://localhost/b.png");
        Program.Run(() => false, 2);
        // A destroyed Unity object compares as false, so !first and !first.texture show that both
        // the old sprite and its texture are gone.
        Assert.True(host.playerAvatar.sprite && !first && !first.texture);
    }

    [Fact]
    public void QuickJoinStartsTheClientOnAListedRoomAndDoesNothingOnNone()
    {
        Assert.True(Program.SignIn());
        GameObject menu = GameObject.Find("Menu");
        NetworkManager manager = NetworkManager.singleton;
        // With no room listed, neither menu's JoinRoom starts a client.
        menu.GetComponent<JoinGame>().JoinRoom();
        menu.GetComponent<LobbyMainMenu>().JoinRoom();
        Assert.Null(manager.client);

        MatchInfo room = null;
        // A second NetworkMatch creates a room so that there is one to list; the callback keeps
        // its match info.
        new GameObject("other").AddComponent<NetworkMatch>().CreateMatch("test", 4, true, "", "", "", 0, 0, (ok, info, match) => room = match);
        menu.GetComponent<JoinGame>().JoinRoom();
        Assert.Equal(room.networkId, manager.matchInfo.networkId);
        Assert.Equal(1, manager.client.connection.connectionId);
        // Clearing matchInfo lets the LobbyMainMenu path be checked on its own.
        manager.matchInfo = null;
        menu.GetComponent<LobbyMainMenu>().JoinRoom();
        Assert.Equal(room.networkId, manager.matchInfo.networkId);
    }

    [Fact]
    public void ContinueWithBotsReadiesAndLoadsOneGamePlayerPerLobbyPlayer()
    {
        Assert.True(Program.SignIn());
        LobbyPlayer host = Program.Host("test");
        host.ContinueWithBots();
        Assert.Equal("READY", host.ContinueWithBotsButton.GetComponentInChildren<Text>().text);
        // Once continued, the button reads READY and can't be pressed again.
        Assert.False(host.ContinueWithBotsButton.GetComponent<Button>().interactable);
        Assert.True(Program.Run(() => SceneManager.GetActiveScene().buildIndex == 2));
        // Exactly one game player is not a bot: the host's.
        Assert.Single(GameManager.instance.GetAllPlayers().Values, p => !p.isBot);
        Assert.Equal("Ann", GameManager.instance.localPlayer.playerName);
    }

    [Fact]
    public void FourLobbyPlayersGetReadyOnTheirOwn()
    {
        Assert.True(Program.SignIn());
        LobbyPlayer host = Program.Host("test");
        // Three more lobby players make four, and the game scene loads without ContinueWithBots.
        for (int i = 0; i < 3; i++)
        {
            LobbyPlayerList._instance.AddPlayer(UnityEngine.Object.Instantiate(Scenes.lobbyPlayerPrefab).GetComponent<LobbyPlayer>());
        }
        Assert.True(Program.Run(() => SceneManager.GetActiveScene().buildIndex == 2));
        Assert.True(host.readyToBegin);
    }

    [Fact]
    public void BotsFillTheTableInARing()
    {
        Enter();
        // With the dealer off, the state stops at DEALING, so the seats can be checked before any
        // cards arrive.
        Local.GetComponent<PlayerDealer>().enabled = false;
        Assert.True(Program.Run(() => GameManager.instance.gameState == GameManager.GameState.DEALING));
        Assert.Equal(4, GameManager.instance.GetAllPlayers().Count);
        Assert.Same(Local, Left.nextPlayer);
        // Distinct makes sure the three neighbours are different bots, none with a UI.
        Assert.Equal(3, new[] { Right, Across, Left }.Distinct().Count(p => p.isBot && p.GetComponent<PlayerSetup>().playerUI == null));
        Assert.NotNull(Hud);
    }

    [Fact]
    public void DealingGivesThirteenSortedCardsASeatAndStartsBetting()
    {
        Table();
        Assert.Equal(GameManager.GameState.BETTING, GameManager.instance.gameState);
        foreach (Player p in GameManager.instance.GetAllPlayers().Values)
        {
            Assert.Equal(13, GameManager.instance.GetPlayerCards(p.networkId).Count);
            // A sorted hand runs hearts, clubs, diamonds, spades, and within each suit by value.
            Assert.Equal(p.cards.OrderBy(c => Array.IndexOf(new[] { "hearts", "clubs", "diamonds", "spades" }, c.type)).ThenBy(c => c.value), p.cards);
        }
        // Fifty-two distinct suit and value pairs across four hands mean a full deck with no
        // duplicates.
        Assert.Equal(52, GameManager.instance.GetAllPlayers().Values.SelectMany(p => p.cards).Select(c => c.type + c.value).Distinct().Count());
        Assert.True(Local.cards.All(c => c.hasAuthority));
        // The local cards are laid out left to right in hand order.
        Assert.True(Local.cards.Zip(Local.cards.Skip(1), (a, b) => a.transform.position.x < b.transform.position.x).All(x => x));
        // The seat after the dealer bet first, so the dealer bets last.
        Assert.Equal(new[] { 1, 1, 1 }, GameManager.instance.betsOnTable);
    }

    [Fact]
    public void BetsOutOfTurnOrRangeAreRefusedAndTheSeatAskedAgain()
    {
        Table();
        // Right betting out of turn leaves its bet at 1.
        Right.GetComponent<PlayerBet>().CmdBet(Right.networkId, 5);
        Assert.Equal(1, Right.bet);
        // A bet of 14 is refused and the local seat is still asked to bet; 4 is then taken.
        Bet(14);
        Assert.True(Local.GetComponent<PlayerBet>().needToBet);
        Assert.Equal(3, GameManager.instance.betsOnTable.Count);
        Bet(4);
        Assert.Equal(4, Local.bet);
        Assert.Equal(GameManager.GameState.PLAYING, GameManager.instance.gameState);
        // After the local seat's last bet, play starts with Right.
        Assert.True(Right.GetComponent<PlayerMove>().needToMove);
    }

    [Fact]
    public void ATrickRefusesACardNotFollowingSuitAndItsWinnerLeads()
    {
        Table();
        Bet(3);
        Hand(Right, "clubs 10", "diamonds 2");
        Hand(Across, "clubs 4", "clubs 12");
        Hand(Left, "spades 2", "hearts 3");
        List<Card> mine = Hand(Local, "hearts 14", "clubs 9");
        // Waits while the three bots play their cards, Right leading clubs.
        Assert.True(Program.Run(() => Local.GetComponent<PlayerMove>().needToMove));
        // Right trying to play the local seat's card is refused.
        Right.GetComponent<PlayerMove>().CmdMove(Right.networkId, mine[1].networkId);
        // Hearts 14 doesn't follow clubs, so the card stays in hand and the turn stays.
        Tap(mine[0]);
        Assert.Equal(2, Local.cards.Count);
        Assert.True(Local.GetComponent<PlayerMove>().needToMove);
        Tap(mine[1]);
        Assert.DoesNotContain(mine[1], Local.cards);
        // Left's spades 2 is the only spade and takes the trick, so Left leads next.
        Assert.Equal(1, Left.winningTurnInRound);
        Assert.True(Left.GetComponent<PlayerMove>().needToMove);
        Assert.Empty(GameManager.instance.cardsOnTable);
        // Forty frames let the played card move to its table place; only x and y are compared.
        Program.Run(() => false, 40);
        Vector3 place = GameManager.instance.thrownedCardPositions[0].transform.position;
        Assert.Equal((place.x, place.y), (mine[1].transform.position.x, mine[1].transform.position.y));
    }

    [Fact]
    public void TheLastTrickScoresTheRoundAndTheNextIsDealt()
    {
        Table();
        Bet(0);
        Hand(Right, "hearts 2");
        Hand(Across, "hearts 3");
        Hand(Left, "hearts 4");
        // One card each, so this single trick ends the round, won by the local hearts 14.
        Card mine = Hand(Local, "hearts 14")[0];
        Assert.True(Program.Run(() => Local.GetComponent<PlayerMove>().needToMove));
        // With the dealer off, scores and the HUD can be read before the next deal.
        Local.GetComponent<PlayerDealer>().enabled = false;
        Tap(mine);
        ScoreDetail made = Local.scoresInGame.Single();
        // A bet of 0 with one trick won gives one bag and a gain of 1; Right bet 1, won none and
        // loses 10.
        Assert.Equal((0, 1, 1, 1), (made.bet, made.score, made.bag, made.pointGain));
        ScoreDetail missed = Right.scoresInGame.Single();
        Assert.Equal((1, 0, 0, -10), (missed.bet, missed.score, missed.bag, missed.pointGain));
        Program.Run(() => false, 2);
        // Each seat's Bet text ends with its gain from the round.
        Assert.Equal(new[] { "0/0 1", "0/0 -10", "0/0 -10", "0/0 -10" }, new[] { Hud.self, Hud.right, Hud.across, Hud.left }.Select(s => Text(s, "Bet")));
        Local.GetComponent<PlayerDealer>().enabled = true;
        Assert.True(Program.Run(() => Local.GetComponent<PlayerBet>().needToBet));
        // The next round deals a full 13 again.
        Assert.Equal(13, Local.cards.Count);
        // The second round's first bettor is Across, after the first round's: Right bets after Local.
        Assert.Equal(2, GameManager.instance.betsOnTable.Count);
    }

    [Fact]
    public void TheHudShowsTheSeatsClockwiseAndTheBetPanel()
    {
        Table();
        Right.CmdPlayerNameChanged("Right");
        Across.CmdPlayerNameChanged("Across");
        Left.CmdPlayerNameChanged("Left");
        Right.CmdPlayerAvatarUrlChanged("http://localhost/right.png");
        // Two frames give the avatar time to load.
        Program.Run(() => false, 2);
        // The photo is loaded again every frame; each one destroys the last, with its texture.
        Image photo = Hud.right.transform.Find("ProfilePhoto").GetComponent<Image>();
        Sprite last = photo.sprite;
        Program.Run(() => false, 1);
        Assert.True(photo.sprite && photo.sprite != last && !last && !last.texture);
        Assert.Equal(new[] { "Ann", "Right", "Across", "Left" }, new[] { Hud.self, Hud.right, Hud.across, Hud.left }.Select(s => Text(s, "Name")));
        // The local seat shows bet 0 while it has not yet bet; Right shows its bet of 1.
        Assert.Equal(new[] { "0/0 0", "0/1 0" }, new[] { Hud.self, Hud.right }.Select(s => Text(s, "Bet")));
        // The bet panel is open while the local seat must bet, and closes a couple of frames after
        // the bet.
        Assert.True(Hud.betScreenPrefab.activeSelf);
        Hud.ContinueWithBots();
        // ContinueWithBots on the HUD hides its own button.
        Assert.False(Hud.continueWithBots.activeSelf);
        Bet(2);
        Program.Run(() => false, 2);
        Assert.False(Hud.betScreenPrefab.activeSelf);
    }

    [Fact]
    public void TheRewardedAdIsShownOnceReady()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured to see when the ad is reported.
        Console.SetOut(output);
        try
        {
            SceneManager.LoadSceneAsync(2);
            // One frame lets the directly loaded game scene create its GameManager.
            Engine.Frame();
            GameManager.instance.StartCoroutine(GameManager.instance.IShowAd());
            // Nothing is printed at once, because the ad isn't ready yet.
            Assert.Equal("", output.ToString());
            Program.Run(() => false, 90);
        }
        finally
        {
            // Restores the console even if an assertion above fails.
            Console.SetOut(console);
        }
        Assert.Equal("ad shown: rewardedVideo" + Environment.NewLine, output.ToString());
    }

    [Fact]
    public void DrawCardKeepsEachSuitAscendingAndRemoveFromHandMatchesByNetworkId()
    {
        Player bot = UnityEngine.Object.Instantiate(Scenes.botPrefab).GetComponent<Player>();
        bot.isBot = true;
        Card Make(string type, int value)
        {
            Card c = UnityEngine.Object.Instantiate(Scenes.cardPrefab).GetComponent<Card>();
            (c.type, c.value, c.networkId) = (type, value, type + value);
            return c;
        }
        List<Card> cards = new List<Card> { Make("spades", 9), Make("hearts", 5), Make("spades", 2), Make("hearts", 5), Make("spades", 14), Make("clubs", 3) };
        cards.ForEach(bot.DrawCard);
        // Suits go hearts, clubs, spades and values ascend; the later hearts 5 comes before the
        // earlier one.
        Assert.Equal(new[] { "hearts5", "hearts5", "clubs3", "spades2", "spades9", "spades14" }, bot.cards.Select(c => c.networkId));
        Assert.Same(cards[3], bot.hearts[0]);
        // A new object with spades 9's id removes it, so removal matches networkId and not the
        // reference.
        bot.RemoveFromHand(Make("spades", 9));
        Assert.Equal(new[] { 2, 14 }, bot.spades.Select(c => c.value));
        Assert.Equal(5, bot.cards.Count);

        Player remote = UnityEngine.Object.Instantiate(Scenes.playerPrefab).GetComponent<Player>();
        remote.DrawCard(cards[0]);
        // A Player made from playerPrefab with isBot unset keeps no card from DrawCard.
        Assert.Empty(remote.cards);
    }

    [Fact]
    public void BotFollowsWithTheFirstHigherCardElseTheFirstOfTheSuitElseASpadeElseTheLowest()
    {
        Table();
        Bet(3);
        Card Plays(string[] table, params string[] hand)
        {
            // Sets Left's hand and the table, starts Left's turn, and returns the card Left adds.
            Hand(Left, hand);
            GameManager.instance.cardsOnTable.Clear();
            GameManager.instance.cardsOnTable.AddRange(Cards(null, table));
            Server.instance.GetComponent<ServerCheckMove>().StartPlaying(Left);
            Assert.True(Program.Run(() => GameManager.instance.cardsOnTable.Count > table.Length));
            return GameManager.instance.cardsOnTable.Last();
        }
        string[] hearts = { "hearts 9" };
        // Hearts 9 led: the hand ascends, so hearts 12 is the first higher card, played over 13.
        Assert.Equal(12, Plays(hearts, "hearts 4", "hearts 7", "hearts 12", "hearts 13").value);
        // With a spade on the table, the higher hearts 12 is passed over for the first heart, 4.
        Assert.Equal(4, Plays(new[] { "hearts 9", "spades 2" }, "hearts 4", "hearts 12").value);
        // With no higher heart, the first heart, 4, is played.
        Assert.Equal(4, Plays(hearts, "hearts 4", "hearts 7").value);
        // With no hearts, the first spade, 5, is played.
        Assert.Equal(("spades", 5), Plays(hearts, "clubs 2", "spades 5", "spades 8") is Card s ? (s.type, s.value) : default);
        // With no hearts and no spades, the lowest card, diamonds 3, is played over clubs 9.
        Assert.Equal(("diamonds", 3), Plays(hearts, "clubs 9", "diamonds 3", "diamonds 11") is Card d ? (d.type, d.value) : default);
    }

    [Fact]
    public void TheHighestSpadeWinsElseTheHighestOfTheLedSuit()
    {
        Table();
        Bet(3);
        // Gives the three table cards to Right, Across and Left, has the local seat play hearts
        // 10, and returns the only seat asked to move, the trick's winner.
        Player Winner(params string[] table)
        {
            List<Card> cards = Cards(null, table);
            Player[] seats = { Right, Across, Left };
            for (int i = 0; i < 3; i++)
            {
                cards[i].playerNetworkId = seats[i].networkId;
            }
            GameManager.instance.cardsOnTable.Clear();
            GameManager.instance.cardsOnTable.AddRange(cards);
            Card mine = Hand(Local, "hearts 10", "clubs 2")[0];
            Server.instance.GetComponent<ServerCheckMove>().StartPlaying(Local);
            Tap(mine);
            return GameManager.instance.GetAllPlayers().Values.Single(p => p.GetComponent<PlayerMove>().needToMove);
        }
        // Hearts 12 is the highest of the led suit.
        Assert.Same(Across, Winner("hearts 9", "hearts 12", "hearts 3"));
        // Clubs 14 and diamonds 13 don't follow hearts, so the local hearts 10 beats hearts 9.
        Assert.Same(Local, Winner("hearts 9", "clubs 14", "diamonds 13"));
        // Spades 5, the higher spade, wins over the led hearts.
        Assert.Same(Left, Winner("hearts 9", "spades 2", "spades 5"));
    }
}
