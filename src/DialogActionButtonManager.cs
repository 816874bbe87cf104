/*
 * Passes its actionName to the linked dialog on click, playing the select sound unless
 * disableClickSound is set.
 */
using UnityEngine;

public class DialogActionButtonManager : MonoBehaviour {
	public	DialogsParent dialog;
    public  string		  actionName;

	public  bool		  disableClickSound;
	
	private void OnClick() {
		if(!disableClickSound)	
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		dialog.DoAction(actionName);
	}
}
