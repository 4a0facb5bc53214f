/// <summary>
/// A command object that is run against the game controller through Execute.
/// </summary>
public interface ICommand {
    void Execute(GameController controller);
}
