/*
 * Unless the press was long, opens an Android email composer to the support address with a message
 * naming the sender and device, then passes the click on to the settings switcher.
 */
using UnityEngine;
using Prime31;

public class ContactUsButtonManager : MonoBehaviour {
	public SettingsPanelSwitcher settingsButton;
	
	private void OnPress(bool isDown) {
		settingsButton.OnPressFromButton(isDown, gameObject);
	}
	
	private void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();

		if(settingsButton.OnClickIsLong())
			return;

		string message = "Mobile App feedback from ";
		
		// Facebook users are named with their id; others appear as Guest with the mobile id.
		if(!string.IsNullOrEmpty(UserController.Instance.fbID))
			message +=  UserController.Instance.fbNAME + " (" + UserController.Instance.fbID + ") ";
		else
			message += "Guest (" + UserController.Instance.mobileID + ")";
		
		message += "[" + SystemInfo.operatingSystem + ", "+ SystemInfo.deviceModel + "]";
		
		EtceteraAndroid.showEmailComposer(Config.SUPPORT_EMAIL, message, "", false);
		settingsButton.OnClick();
	}
}
