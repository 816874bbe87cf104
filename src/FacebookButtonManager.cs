/*
 * Login button that registers itself with GameController, hides after two frames if the user is
 * already on Facebook, and on click, when no dialog is open, shows the loader and starts Facebook
 * initialisation.
 */
using UnityEngine;
using System.Collections;

public class FacebookButtonManager : MonoBehaviour {
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start () {
		GameController.Instance.facebookButton = this;
		StartCoroutine(InitDelay());
	}
	
	private IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(UserController.Instance.isFB) {
			NGUITools.SetActive(gameObject, false);
		}
	}
	
	void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if (DialogsController.Instance.OpenedDialogs > 0)
			return;
		
		DialogsController.Instance.ShowLoader();
		GameController.Instance.Subscribe();
		FacebookController.Instance.Initialize();
	}
}
