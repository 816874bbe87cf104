/// <summary>
/// Announces an item unlocked by progress: type names the kind, value the item.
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
	}
}
