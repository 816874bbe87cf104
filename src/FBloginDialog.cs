/// <summary>
/// Asks a guest to log in with Facebook; "login" starts the login, any other action closes.
/// </summary>
public class FBloginDialog : DialogsParent
{
	public override void DoAction(string actionType = "")
	{
		DialogsController.Instance.Close(gameObject, true);
		if (actionType == "login")
		{
			DialogsController.Instance.ShowLoader();
			GameController.Instance.Subscribe();
			FacebookController.Instance.Initialize();
		}
	}
}
