/*
 * Toggles the Console component on the MapScene object and, each time it is turned on, logs the
 * user's mobile and Facebook ids.
 */
using UnityEngine;

public class DebugConsoleButton : MonoBehaviour {
	private void OnClick() {
		GameObject mapScene = GameObject.Find("MapScene");
		if (mapScene != null) {
			if (mapScene.GetComponent<Console>().enabled) {
				mapScene.GetComponent<Console>().enabled = false;
			}
			else {
				mapScene.GetComponent<Console>().enabled = true;

				Debug.Log("your mobile [userId] is [" + UserController.Instance.mobileID + "]");
				Debug.Log("your FACEBOOK ID is [" + UserController.Instance.fbID + "]" );
			}
		}
	}
}
