/// <summary>
/// Announces an item unlocked by progress: type names the kind ("booster" or "campitem"), value the item;
/// a Facebook player's unlock is posted to the open graph.
/// </summary>
public class UnlockedItemDialog : DialogsParent
{
	public UISprite icon;
	public UILocalize description;

	public string type;
	public string value;

	public override void InitDialog()
	{
		base.InitDialog();
		icon.spriteName = type + "_" + value;
		description.key = "unlocked_" + type;
		description.values = new string[] { value };
		description.Localize();
		if (type == "booster")
		{
			FacebookController.Instance.DoUnlockBoosterCall(value);
		}
		else
		{
			FacebookController.Instance.DoUnlockCampitemCall(value);
		}
	}
}
