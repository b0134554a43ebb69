/// <summary>
/// A seat at the table, human or bot; Bot implements it.
/// </summary>
public interface ICharacter
{
}
