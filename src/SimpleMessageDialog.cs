using UnityEngine;

/// <summary>
/// A message with a title (localisation keys) and optional plain details, closed by its button.
/// </summary>
public class SimpleMessageDialog : DialogsParent
{
	public UILocalize titleText;
	public UILocalize messageText;
	public UILabel detailsText;

	[HideInInspector]
	public string title;
	[HideInInspector]
	public string message;
	[HideInInspector]
	public string messageDetails;

	public override void InitDialog()
	{
		base.InitDialog();
		titleText.key = title;
		titleText.Localize();
		messageText.key = message;
		messageText.Localize();
		detailsText.text = messageDetails;
	}
}
