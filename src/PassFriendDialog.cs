/// <summary>
/// Shows the player next to the friend they have just passed on the map; a Facebook player's pass is
/// posted to the open graph.
/// </summary>
public class PassFriendDialog : DialogsParent
{
	public UILocalize description;
	public UILabel name1;
	public UILabel name2;

	public int levelNum;
	public FriendScore friend1;
	public FriendScore friend2;

	public override void InitDialog()
	{
		base.InitDialog();
		name1.text = friend1.friend.firstName;
		name2.text = friend2.friend.firstName;
		description.values = new string[] { levelNum.ToString(), friend2.friend.firstName };
		description.Localize();
		FacebookController.Instance.DoFriendPassedCall(friend2.friend.fid, levelNum);
	}
}
