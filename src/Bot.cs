/// <summary>
/// Bot record: an id GameManager.RegisterBot assigns, and the Character SetNext links as next.
/// </summary>
public class Bot : ICharacter {

    public string botId;
    public Character next;

    public Bot() {
        
    }

    public void Settt() {

    }
}
