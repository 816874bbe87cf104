/// <summary>
/// Lists nine named values, from Unknown first to GameEngine last.
/// </summary>
public enum DSct
{
    Unknown,
    Temp,
    Starting,
    Network,
    Social,
    Dialogs,
    DialogsController,
    GameController,
    GameEngine,
}
