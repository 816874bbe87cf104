/*
 * A friend entry in a scrollable selection list, with a name, an avatar and a checkbox. Start fits
 * the box to the screen through DialogsController. It sizes the avatar through the widget's width
 * and height while keeping its transform scale at one. Init first shows the placeholder
 * friendTexture and then requests the friend's real picture, which OnPlayerInitialized puts in
 * before unregistering. Init also points the drag component at the parent scroll view, so dragging
 * an entry scrolls the list.
 */
using UnityEngine; 

public class FriendBoxManager : MonoBehaviour {
	
    public UILabel friendName;
    public UITexture avatar; 
	public Material defMaterial;
	public UIToggle checkbox;
	public Texture friendTexture;
	public UIDragScrollView drPanelContents;
	
	[HideInInspector]
	public Friend friendData;
	
	private Vector3 avatarSize;
	
	EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Start () {
		
		DialogsController.Instance.InitDialogToScreen(this.gameObject);
		
		avatarSize = new Vector3(70, 70, 1); 
		avatarSize = avatarSize * GameController.Instance.dialogsMulty;
		
		avatar.transform.localScale = Vector3.one;
		avatar.transform.localPosition = avatar.transform.localPosition + new Vector3(0, 1.5f, 0) * GameController.Instance.dialogsMulty;
		
		// Sizes are cut down to whole pixels: a dialogsMulty of 1.5 gives a 105x105 widget.
		avatar.width = (int) avatarSize.x;
		avatar.height = (int) avatarSize.y;
	}
	
	public void Init(UIScrollView parentPanel) {
		
		if (friendData != null) {
            friendName.text = Common.StringMaxLength(friendData.firstName, 8, string.Empty);
        }
        
		avatar.material = null;
        avatar.mainTexture  = this.friendTexture;
        avatar.shader = Shader.Find("Unlit/Transparent Colored");
		
		if (avatarCallback == null) { 
			avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
		}
		// With no friendData, the placeholder texture stays and no callback is registered.
		if (friendData != null) {
        	friendData.GetFriendsTexture(avatarCallback);
        	friendData.Refresh();
		}
		
		// Without this assignment the drag component would have no scroll view to pass drags to.
		drPanelContents.scrollView = parentPanel;
		
	}
	
	void OnPlayerInitialized(Friend friend) {
		if (avatar) { 
			avatar.enabled = false;
            avatar.mainTexture = friend.GetFriendsTexture(PicSize.Normal);           
			avatar.enabled = true;
		}
		
		if (avatarCallback != null) { 
			friendData.RemoveListener(avatarCallback);
		}
	}
}
