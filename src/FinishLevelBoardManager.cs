/*
 * Slides the level-end board into view from above the screen and, on a failed level, swaps the
 * message sprite and then slides the board object down off the bottom once the first move
 * completes. DoAnimation starts the first iTween move, whose oncomplete calls AnimationFinished;
 * result carries the outcome between the two.
 */
using UnityEngine;
using System.Collections;

public class FinishLevelBoardManager : MonoBehaviour {
	public GameObject board;
	public UILabel    messageLabel;
	public UISprite   messageSprite;
	public UISprite	  boardBackSprite;
	public UISprite	  leftLine;
	public UISprite	  rightLine;
	
	private bool result = false;
	
	public void DoAnimation(bool result) {
    this.result = result; 
    if(!this.result) {
			messageSprite.spriteName = "complete_text_fail";
			messageSprite.MakePixelPerfect();
    }

		// Both positions start from half the screen height times pixelSize: the board begins 300
		// dialogsMulty-scaled units above that and stops 380 below it.
		Vector3 startPosition = new Vector3(0f, (Screen.height * 0.5f * GameController.Instance.pixelSize) + 300f * GameController.Instance.dialogsMulty, 0f);
		Vector3 position = new Vector3(0f, (Screen.height * 0.5f * GameController.Instance.pixelSize) - 380f * GameController.Instance.dialogsMulty, 0f);
		
		transform.localPosition = startPosition;
		
		Hashtable iTweenSettings;
		
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", position);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("speed", 200);
		iTweenSettings.Add("oncomplete", "AnimationFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, iTweenSettings);

		// sizeFixed keeps the enlargement to once per component, since each run multiplies the
		// current sizes again; for example a 200-wide back sprite becomes 270 and a 100-high line
		// becomes 155.
		if(!sizeFixed) {
			sizeFixed = true;
			StartCoroutine(FixBackSize());
		}
	}

	private bool sizeFixed = false;

	private IEnumerator FixBackSize() {
		yield return new WaitForEndOfFrame();

		boardBackSprite.width = Mathf.RoundToInt(boardBackSprite.width * 1.35f);
		boardBackSprite.height= Mathf.RoundToInt(boardBackSprite.height * 1.35f);

		leftLine.width = Mathf.RoundToInt(leftLine.width * 1.35f);
		leftLine.height = Mathf.RoundToInt(leftLine.height * 1.55f);

		rightLine.width = Mathf.RoundToInt(rightLine.width * 1.35f);
		rightLine.height = Mathf.RoundToInt(rightLine.height * 1.55f);
	}
	
	private void AnimationFinished() {
		// A successful result leaves the board where the first move stopped.
		if(result)
			return;
		Vector3 position = new Vector3(0f, - (Screen.height * 0.5f * GameController.Instance.pixelSize) - 600f * GameController.Instance.dialogsMulty, 0f);
		
		Hashtable iTweenSettings;
		
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", position);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("easetype", iTween.EaseType.linear);
		iTweenSettings.Add("speed", 300);
		iTweenSettings.Add("oncomplete", "AnimationBoardFinished");
		iTweenSettings.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(board, iTweenSettings);
	}
	
	private void AnimationBoardFinished() {
	}
}
