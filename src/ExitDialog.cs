/// <summary>
/// Asks before leaving a level; leaving ends it as lost and goes back to the map.
/// </summary>
public class ExitDialog : DialogsParent
{
	public override void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed)
			return;
		DialogsController.Instance.CloseImmediately(gameObject);
		if (actionType == "exit")
			GameLevelController.Instance.DoLevelFinish();
	}
}
