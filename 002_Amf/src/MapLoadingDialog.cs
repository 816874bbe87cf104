/// <summary>
/// Tells the player that the next part of the map is still downloading.
/// </summary>
public class MapLoadingDialog : DialogsParent
{
	public override void DoAction(string actionType = "")
	{
		DialogsController.Instance.Close(gameObject, true);
	}
}
