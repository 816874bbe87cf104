/*
 * Rebuilds the friend rows each time it opens: the previous boxes are destroyed, then the hidden
 * prefab is cloned once per matching friend and the clones are stacked downward in the scroll
 * view. DoAction gathers the fids of checked boxes and, for "send" or "invite", hands them to
 * FacebookController joined with commas. ForInvite, derived from forGift, decides both which
 * friends are listed and which request type is sent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend picker: invites (forGift empty or "invite") list friends who do not play yet, gifts list
/// those who do. "send" sends the game request to the checked friends, "invite" opens the share dialog;
/// every action closes.
/// </summary>
public class SelectFriendsDialog : DialogsParent
{
	public FriendBoxManager boxPrefab;
	public UIScrollView scrollView;

	public string forGift;
	public bool autoselectAll;

	private const float boxHeight = 80f;

	private List<FriendBoxManager> boxes = new List<FriendBoxManager>();

	private bool ForInvite
	{
		// A null or empty forGift counts as invite mode.
		get { return string.IsNullOrEmpty(forGift) || forGift == "invite"; }
	}

	public override void InitDialog()
	{
		base.InitDialog();
		// The template stays hidden; each clone is activated on its own.
		NGUITools.SetActive(boxPrefab.gameObject, false);
		for (int i = 0; i < boxes.Count; i++)
		{
			Destroy(boxes[i].gameObject);
		}
		boxes.Clear();
		if (GameController.Instance.friends == null)
		{
			return;
		}
		foreach (KeyValuePair<string, Friend> pair in GameController.Instance.friends)
		{
			Friend friend = pair.Value;
			// installed == ForInvite drops installed friends in invite mode and uninstalled
			// friends in gift mode.
			if (friend.me || friend.fid == UserController.Instance.fbID || friend.installed == ForInvite)
			{
				continue;
			}
			GameObject row = (GameObject)Instantiate(boxPrefab.gameObject);
			row.transform.parent = scrollView.transform;
			row.transform.localScale = Vector3.one;
			// Row n sits at y = -n * 80 * dialogsMulty. For example, the third row is at -160 when
			// dialogsMulty is 1.
			row.transform.localPosition = new Vector3(0f, -boxes.Count * boxHeight * GameController.Instance.dialogsMulty, 0f);
			NGUITools.SetActive(row, true);
			FriendBoxManager box = row.GetComponent<FriendBoxManager>();
			box.friendData = friend;
			box.Init(scrollView);
			box.checkbox.value = autoselectAll;
			boxes.Add(box);
		}
	}

	public override void DoAction(string actionType = "")
	{
		if (actionType == "send" || actionType == "invite")
		{
			List<string> ids = new List<string>();
			for (int i = 0; i < boxes.Count; i++)
			{
				if (boxes[i].checkbox.value)
				{
					ids.Add(boxes[i].friendData.fid);
				}
			}
			// InviteUser runs even when no box is checked; the gift request is sent only when at
			// least one fid was collected.
			if (actionType == "invite")
			{
				FacebookController.Instance.InviteUser(string.Join(",", ids.ToArray()));
			}
			else if (ids.Count > 0)
			{
				FacebookController.Instance.SendGiftToUser(string.Join(",", ids.ToArray()), ForInvite ? "invite" : forGift, 1);
			}
		}
		DialogsController.Instance.Close(gameObject, true);
	}

	protected override void ResetDialog()
	{
		// Clearing autoselectAll makes the next opening start unchecked unless it is set again.
		autoselectAll = false;
	}
}
