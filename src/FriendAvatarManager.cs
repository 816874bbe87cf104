/*
 * Shows a friend's avatar next to the daily friend bonus value. Start scales the avatar's
 * transform and nudges it up by dialogsMulty. Init registers a callback for the friend's picture
 * and asks the friend to refresh. The callback swaps in the normal-size texture and then
 * unregisters itself.
 */
using UnityEngine;


public class FriendAvatarManager : MonoBehaviour {

    public UILabel value;	
	public UITexture avatar;
	
	[HideInInspector]
	public Friend friendData;

	public Vector3 avatarSize; 
	
	EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Start () {
		// The base 27x27 scale is multiplied by dialogsMulty, so a value of 2 gives 54x54.
		avatarSize = new Vector3(27, 27, 1); 
		avatarSize = avatarSize * GameController.Instance.dialogsMulty;
		avatar.transform.localScale = avatarSize;
		
		avatar.transform.localPosition = avatar.transform.localPosition + new Vector3(0, 1, 0) * GameController.Instance.dialogsMulty;
		
		value.text = Config.dailyBonus_friendBonus.ToString();
	}
	
	public void Init() { 
		
		// The delegate is built only once and kept, so RemoveListener in the callback gets the
		// same instance that was registered.
		if (avatarCallback == null) { 
			avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		}
		friendData.GetFriendsTexture(avatarCallback);
		
		friendData.Refresh();
	}
	
	void OnPlayerInitialized(Friend fr) {
		if (avatar) { 
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
		}
		
		if (avatarCallback != null) { 
			friendData.RemoveListener(avatarCallback);
		}
	}
}
