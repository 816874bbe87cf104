/*
 * Settings button that, two frames after Start, reflects the Facebook login state, and on click
 * either logs out and restarts from the start scene or begins Facebook login.
 */
using UnityEngine;
using System.Collections;

public class FacebookLogoutManager : MonoBehaviour {
	public UILabel     label;
	public UISprite    icon;
	private BoxCollider bc;
	
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void Start () {
		StartCoroutine(InitDelay());
	}
	
	private IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		bc = gameObject.GetComponent<BoxCollider>();
		
		Debug.Log("FacebookLogoutManager:: isFB=" + UserController.Instance.isFB);
		if(UserController.Instance.isFB) {
			bc.enabled = true;
			icon.color = Color.white;
			label.text = "Logout";
		} else {
			bc.enabled = false;
			icon.color = Color.grey;
			label.text = "Login";
		}
	}
	
	void OnClick () {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		if(UserController.Instance.isFB) {
			PlayerPrefs.SetInt("isFB",0);
			UserController.Instance.fbID = string.Empty;
			Prime31.FacebookAndroid.logout();

			// Resets shared game state and destroys the Controllers object before loading
			// StartScene, so the start scene begins without the old controllers.
			GameController.Instance.levelFinishedStatus = string.Empty;

			GameController.Instance.controllerInited = false;
			GameObject controllers = GameObject.Find("Controllers");
			if(controllers != null)
				Destroy(controllers);

			Application.LoadLevel("StartScene");

		} else {
			if (DialogsController.Instance.OpenedDialogs > 0)
				return;
			DialogsController.Instance.ShowLoader();
			GameController.Instance.Subscribe();
			FacebookController.Instance.Initialize();
		}
	}
}
