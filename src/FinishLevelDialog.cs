/// <summary>
/// End-of-level dialog (only referenced by its continue button).
/// </summary>
public class FinishLevelDialog : DialogsParent
{
}
