/// <summary>
/// Wraps either a Player or a Bot, chosen by characterType; SetNext stores the following Character
/// only on the bot, and does nothing for PLAYER.
/// </summary>
public class Character {

    public enum CharacterType { PLAYER, BOT };
    public CharacterType characterType;

    public Player player;
    public Bot bot;

    public void SetNext(Character c) {
        switch (characterType) {
            case CharacterType.PLAYER:
                break;
            case CharacterType.BOT:
                bot.next = c;
                break;
            default:
                break;
        }
    }

   
   
}
