/*
 * Button component holding a reference to the level finish dialog.
 */
using UnityEngine;

public class ContinueButtonManager : MonoBehaviour {
	public FinishLevelDialog	finishLevelDialog;
	
	private void OnClick() {
	}
}
