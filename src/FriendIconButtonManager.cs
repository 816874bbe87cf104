/*
 * A friend icon that, when tapped, plays the select sound and records user activity. It then hides
 * its sprite and sends one "lives" gift to the user in fid. SetSize resets the sprite to its
 * native size and then scales it to 70 percent times pixelSize.
 */
using UnityEngine; 

public class FriendIconButtonManager : MonoBehaviour {

    public UISprite sprite;
	
	[HideInInspector]
	public string fid;
	
	void OnClick() {
	    SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		NGUITools.SetActive(sprite.gameObject, false);
		FacebookController.Instance.SendGiftToUser(this.fid, "lives", 1);
	}
	
	public void SetSize() {
		sprite.MakePixelPerfect();
		sprite.width = Mathf.RoundToInt(sprite.width * 0.7f * GameController.Instance.pixelSize);
		sprite.height = Mathf.RoundToInt(sprite.height * 0.7f * GameController.Instance.pixelSize);
	}
	
}
