/// <summary>
/// Tells the player the coins are too few for a purchase and offers the coin shop.
/// </summary>
public class NeedCoinsDialog : DialogsParent
{
	public override void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed)
			return;
		DialogsController.Instance.CloseImmediately(gameObject);
		if (actionType == "buy")
			DialogsController.Instance.Show(DialogsController.Instance.GetBuyExtraDialog().gameObject, true, true);
	}
}
