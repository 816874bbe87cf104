/*
 * Shows a friend's avatar marker on the map. Start sizes the avatar and its holder by the dialog
 * multiplier and deactivates the marker when no friend is assigned. Otherwise it asks the friend
 * for a texture with a callback, sets up the friend button (hidden when the friend's fid equals
 * the user's fbID), and reparents the marker under the map background. OnPlayerInitialized applies
 * the received texture, shows the widgets and removes itself as a listener.
 */
using UnityEngine;

public class LeveliconFriendManager : MonoBehaviour
{
    public UITexture avatar;
    public UISprite avatarHolder;
    public Material defMaterial;
    public FriendIconButtonManager button;

    [HideInInspector]
    public Friend friendData = null;

    private Vector3 avatarSize;
    private Vector3 basePosition;

    private EventHandlerFriend avatarCallback;
 
    // Use this for initialization
	void Start()
    {
        // With a multiplier of 2 the avatar is 66x66 and the holder is 125 wide (66 × 1.9 = 125.4,
        // rounded).
        avatarSize = new Vector3( 33f, 33f, 1f ) * GameController.Instance.dialogsMulty;
        avatarHolder.width = Mathf.RoundToInt( avatarSize.x * 1.9f );

        button.transform.localPosition *= GameController.Instance.dialogsMulty;

        NGUITools.SetActive( this.avatar.gameObject, true );
        this.avatar.width = Mathf.RoundToInt( avatarSize.x );
        this.avatar.height = Mathf.RoundToInt( avatarSize.x );

        // Checked after sizing, so a marker without a friend is sized and then deactivated.
        if( this.friendData == null ) {

            UnityEngine.Debug.LogWarning( "[LeveliconFriendManager] [Start] this.friendData IS NULL" );

            NGUITools.SetActive( this.gameObject, false );

            return;

        }

        avatar.material = defMaterial; 

        // Kept in a field so the same delegate instance can later be handed to RemoveListener.
        if (avatarCallback == null)
        {
            avatarCallback = OnPlayerInitialized;
        }
        friendData.GetFriendsTexture(avatarCallback);

        friendData.Refresh();
        
        if (friendData != null)
        {
            button.fid = friendData.fid;
            button.SetSize();
        }

        if (friendData.fid == UserController.Instance.fbID)
        {
            NGUITools.SetActive(button.gameObject, false);
        }

        
        this.transform.parent = GameController.Instance.mapBackground.tr;
        this.transform.localScale = new Vector3( 1.5f, 1.5f, 1f );

        // Flattens the button onto z 0 after the reparenting above.
        Vector3 pos = button.transform.localPosition;
        pos.z = 0f;
        button.transform.localPosition = pos;
    }


    private void OnPlayerInitialized(Friend friend)
    {

        // The bool cast is Unity's destroyed-object test, so a callback that arrives after the
        // widget is gone skips the UI changes but still unsubscribes.
        if ((bool) avatar)
        {
            avatar.material = null;
            avatar.mainTexture = friend.GetFriendsTexture(PicSize.Normal);
            // The shader is set after the material is cleared; if it is not found, the code only
            // logs.
            avatar.shader = Shader.Find("Unlit/Transparent Colored");
            avatar.width = Mathf.RoundToInt(this.avatarSize.x);
            avatar.height = Mathf.RoundToInt(this.avatarSize.x);
            if (avatar.shader == null)
            {
                UnityEngine.Debug.LogError("[LeveliconFriendManager] [OnPlayerInitialized] SHADER NOT FOUND");
            }
            avatarHolder.enabled = true;
            avatar.enabled = true;
            button.sprite.enabled = true;
        }
        if (avatarCallback != null)
        {
            friendData.RemoveListener(avatarCallback);
        }
    }
}
