using UnityEngine; 

/// <summary>
/// Button that sends one life to the friend with id fid and hides its icon.
/// </summary>
public class FriendIconButtonManager : MonoBehaviour {

    public UISprite sprite;
	
	[HideInInspector]
	public string fid;
	
	void OnClick() {
	    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		// The icon is hidden right away so a second click cannot be made.
		NGUITools.SetActive(sprite.gameObject, false);
		FacebookController.Instance.SendGiftToUser(this.fid, "lives", 1);
	}
	
	public void SetSize() {
		sprite.MakePixelPerfect();
		// Native size times 0.7, then times pixelSize, e.g. 100 px at pixelSize 2 gives 140.
		sprite.width = Mathf.RoundToInt(sprite.width * 0.7f * GameController.Instance.pixelSize);
		sprite.height = Mathf.RoundToInt(sprite.height * 0.7f * GameController.Instance.pixelSize);
	}
	
}
