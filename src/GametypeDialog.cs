using UnityEngine;

/// <summary>
/// First-start choice: play as a guest ("guest") or sign in with Facebook ("facebook").
/// </summary>
public class GametypeDialog : DialogsParent
{
	public override void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed)
		{
			return;
		}
		DialogsController.Instance.Close(gameObject, true);
		if (actionType == "facebook")
		{
			DialogsController.Instance.ShowLoader();
			GameController.Instance.Subscribe();
			FacebookController.Instance.Initialize();
		}
		else
		{
			GameController.Instance.InitGame();
		}
	}
}
