/// <summary>
/// Popup of the free-coins timer for low levels: collecting pays Config.free_coins_amount once.
/// </summary>
public class FreeCoinsDialog : DialogsParent
{
	public UILabel amount;

	public override void InitDialog()
	{
		base.InitDialog();
		amount.text = Config.free_coins_amount.ToString();
	}

	public override void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed)
		{
			return;
		}
		dialogClickAllowed = false;
		StatsController.Instance.log_free_coins(Config.free_coins_amount);
		ServerController.Instance.AddCoins(Config.free_coins_amount);
		DialogsController.Instance.Close(gameObject, true);
	}
}
