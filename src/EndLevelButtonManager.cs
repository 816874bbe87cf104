/*
 * Opens the exit dialog on a short click, sharing press timing with the settings switcher so a
 * long press does nothing.
 */
using UnityEngine;

public class EndLevelButtonManager : MonoBehaviour {
	public SettingsPanelSwitcher settingsButton;
	
	private void OnPress(bool isDown) {
		settingsButton.OnPressFromButton(isDown, gameObject);
	}
	
	private void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(settingsButton.OnClickIsLong())
			return;
		
		// Only when no dialog is open and the level has finished initialising.
		if(DialogsController.Instance.OpenedDialogs < 1 && GameLevelController.Instance.inited) {
			var exitDialog = DialogsController.Instance.GetDialog("ExitDialog") as ExitDialog;
			DialogsController.Instance.Show(exitDialog.gameObject, false);
		}
	}
}
