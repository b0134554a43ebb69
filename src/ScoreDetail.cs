/// <summary>
/// One round's record for a player, kept in Player.scoresInGame.
/// </summary>
[System.Serializable]
public class ScoreDetail {

    public int bet; // player's bet
    public int score;
    public int bag; // extra turn
    public int pointGain; // point asociated with player's bet
    
}
