/*
 * Plays the level-success sequence and then returns to the map. Start places the dialog on screen
 * and runs Show, a timed coroutine that pops in the nameplate, title, torch and fire, drops in
 * stars, stops the music and loads MapScene; a click skips straight to that last step. After the
 * fire appears, AnimateFire hands its height to Update, which keeps it flickering.
 */
using UnityEngine;
using System.Collections;

public class FinishSuccessManager : MonoBehaviour {
	public 	UISprite		nameplate;
	public 	UISprite		title;
	public 	UISprite		torch;
	public		UISprite		fire;
	public 	BackStarRotate	backStarRotate;
	public 	UISprite		leftStar;
	public		UISprite		centerStar;
	public 	UISprite		rightStar;
	
	[HideInInspector]
	public int			stars = 1;
	
	private bool 		animateFire = false;
	private float		animateFireY = 0f;
	private float		animateFireDir = -30f;
	
	void Start() {
		DialogsController.Instance.InitDialogToScreen(gameObject);
		
		StartCoroutine(Show());
	}
	
	private const float delayTime = 0.8f;
	
	private IEnumerator Show() {
		yield return new WaitForSeconds(0.2f);
		// NAMEPLATE
		Vector3 toScale = nameplate.transform.localScale;
		// Each element starts at a tenth of its layout scale times dialogsMulty and springs back
		// to the saved scale with an elastic ease.
		nameplate.transform.localScale = new Vector3(toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty, 1f);
		nameplate.enabled = true;
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 1.2f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		
		iTween.ScaleTo(nameplate.gameObject, iTweenSettings);
		// NAMEPLATE
		
		yield return new WaitForSeconds(0.1f);
		
		// TITLE
		title.enabled = true;
		Vector3 basePosition = title.transform.localPosition;
		
		yield return new WaitForSeconds(0.1f);
		// The title nudges up 3 scaled units for 0.1 seconds and returns, a small bounce.
		title.transform.localPosition = basePosition + new Vector3(0f,3f * GameController.Instance.dialogsMulty,0f);
		yield return new WaitForSeconds(0.1f);
		title.transform.localPosition = basePosition;
		// TITLE
		
		// TORCH
		toScale = torch.transform.localScale;
		torch.transform.localScale = new Vector3(toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty, 1f);
		torch.enabled = true;
		
		iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		
		iTween.ScaleTo(torch.gameObject, iTweenSettings);
		
		backStarRotate.gameObject.SetActive(true);
		backStarRotate.StartAnim();
		// TORCH
		
		// FIRE
		yield return new WaitForSeconds(0.2f);
		toScale = fire.transform.localScale;
		fire.transform.localScale = new Vector3(toScale.x / 10f * GameController.Instance.dialogsMulty, toScale.y / 10f * GameController.Instance.dialogsMulty, 1f);
		fire.enabled = true;

		iTweenSettings = new Hashtable();
		iTweenSettings.Add("scale", toScale);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);

		iTween.ScaleTo(fire.gameObject, iTweenSettings);

		yield return new WaitForSeconds(0.2f);
		AnimateFire(toScale);
		// FIRE

		// STARS
		if(stars == 1 || stars == 3) {
			yield return new WaitForSeconds(delayTime);
			ShowStar(centerStar, 0);
		}
		if(stars == 2) {
			yield return new WaitForSeconds(delayTime);
			ShowStar(leftStar, 1);
			yield return new WaitForSeconds(delayTime);
			ShowStar(rightStar, -1);
		}
		if(stars == 3) {
			yield return new WaitForSeconds(delayTime);
			ShowStar(leftStar, 0);
			yield return new WaitForSeconds(delayTime);
			ShowStar(rightStar, 0);
		}
		// STARS
		
		yield return new WaitForSeconds(2f);
		
		// After a 2 second pause the music stops, and 0.8 seconds later the map loads, as OnClick
		// does at once.
		GameController.Instance.currentMusic.Stop();
		
		yield return new WaitForSeconds(0.8f);
		GameController.Instance.LoadLevel("MapScene", 1f);
		Destroy(gameObject);
	}
	
	void OnClick() {
		GameController.Instance.currentMusic.Stop();
		
		GameController.Instance.LoadLevel("MapScene", 1f);
		Destroy(gameObject);
	}
	
	private void ShowStar(UISprite star, int correction = 0) {
		Vector3 basePos = star.transform.localPosition;
		// Example: a star with scale 100 by 100 and correction 1 starts 80 below and 100 right of
		// its base and settles 50 right of it; correction 0 rises straight up to the base.
		Vector3 fromPosition = basePos - new Vector3(0f, star.transform.localScale.y * 0.8f, 0f) + new Vector3(star.transform.localScale.x * correction, 0f, 0f);
		Vector3 toPosition = basePos + new Vector3(star.transform.localScale.x * 0.5f * correction, 0f, 0f);
		
		star.enabled = true;
		star.transform.localPosition = fromPosition;
		
		Hashtable iTweenSettings = new Hashtable();
		iTweenSettings.Add("position", toPosition);
		iTweenSettings.Add("islocal", true);
		iTweenSettings.Add("time", 0.8f);
		iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
		
		iTween.MoveTo(star.gameObject, iTweenSettings);
	}
	
	private void AnimateFire(Vector3 baseScale) {
		animateFire = true;
		// The scale saved before the pop-in tween is the centre of the flicker.
		animateFireY = baseScale.y;
	}
	
	private void Update() {
		if(animateFire) {
			Vector3 scale = fire.transform.localScale;
			// With animateFireDir at -30 the height first grows 30 units per second; at 105% of
			// the base it clamps and reverses, at 95% it reverses again, so a base of 100 swings
			// between 95 and 105.
			scale.y = scale.y - animateFireDir * Time.deltaTime;

			if(scale.y < animateFireY *  0.95f) {
				scale.y = animateFireY *  0.95f;
				animateFireDir *= -1f;
			}
			if(scale.y > animateFireY *  1.05f) {
				scale.y = animateFireY *  1.05f;
				animateFireDir *= -1f;
			}
			
			fire.transform.localScale = scale;
		}
	}
}
