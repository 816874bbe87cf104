/*
 * A settings-panel button that shows the flag of the current language. Presses are passed to
 * SettingsPanelSwitcher. A click the switcher reports as long is ignored; otherwise the settings
 * dialog opens at once and the switcher is told about the click. UpdateFlag picks the material
 * whose name equals the language string for GameController.localeLang. Its first call also starts
 * a one-time resize coroutine.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

public class LanguageButtonManager : MonoBehaviour {

    public SettingsPanelSwitcher settingsButton;
	public UITexture flag;
	
	public Material[] flagMaterials;
	
	private bool sizeInited = false;
    
    void Start() {
		UpdateFlag();
	}
	
	void OnPress(bool isDown) {
		settingsButton.OnPressFromButton(isDown, this.gameObject);
	}
    
	void OnClick() {
        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		// The sound and UserActive run even when a long press then cancels the click.
		if (settingsButton.OnClickIsLong()) {
			return;
		}
        
		SettingsDialogNew dialog = DialogsController.Instance.GetDialog("SettingsDialogNew") as SettingsDialogNew;
		DialogsController.Instance.ShowImmediately(dialog.gameObject);
		
		settingsButton.OnClick();
	}
	
	public void UpdateFlag () {
		Material flagMaterial = null;
		for (int i = 0; i < flagMaterials.Length; i++) {
			// If no material name matches, flag.material ends up null.
			if (flagMaterials[i].name == GameController.languages[GameController.localeLang]) {
				flagMaterial = this.flagMaterials[i];
				break;
			}
		}
		this.flag.material = flagMaterial;
		
		if (!sizeInited) {
			sizeInited = true;
			StartCoroutine(FixFuckingFlag());
		}
	}
	
	/// <summary>
	/// Saves the widget size, allows pixel-perfect correction for one frame, and then restores the
	/// saved size. The size is multiplied by pixelSize only on iPhone@2x: 40x30 with pixelSize 2
	/// becomes 80x60.
	/// </summary>
	IEnumerator FixFuckingFlag () {
		yield return new WaitForEndOfFrame();
		
		int width = this.flag.width;
		int height = this.flag.height;
		
		this.flag.enabled = false;
		this.flag.allowCorrection = true;
		this.flag.MakePixelPerfect();
		yield return new WaitForEndOfFrame();
		this.flag.allowCorrection = false;
		this.flag.enabled = true;
		
		float scale = 1f;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x") {
			scale = GameController.Instance.pixelSize;
		}
		
		this.flag.width = Mathf.RoundToInt(width * scale);
		this.flag.height = Mathf.RoundToInt(height * scale);
	}
		
}
