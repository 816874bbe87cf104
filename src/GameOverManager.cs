/*
 * Plays the game-over sequence and then returns to the map. Start fits the dialog to the screen
 * and starts Show. Show slides the "game" sprite in from the left and the "over" sprite in from
 * the right with an elastic ease, and walks the hunter across the screen. After 3.5 s the music
 * stops, and 0.5 s later MapScene is loaded and this object is destroyed.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

public class GameOverManager : MonoBehaviour {

    public UISprite textGame;
    public UISprite textOver;   
    public UISprite hunter; 
    public UILocalize description;
    
	// Use this for initialization
	void Start () {
        DialogsController.Instance.InitDialogToScreen(this.gameObject);
        StartCoroutine(Show());
	}
	
	IEnumerator Show() { 
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_level_fail);
		
		// The layout positions are saved before the sprites are pushed off-screen, so the tweens
		// bring them back to where the editor placed them.
		Vector3 gameFinishPosition = this.textGame.transform.localPosition;
        Vector3 overFinishPosition = this.textOver.transform.localPosition;
		
		this.textGame.enabled = true;
		this.textOver.enabled = true;
		
		this.textGame.transform.localPosition -= new Vector3(GameController.Instance.screenWidth / 2, 0f, 0f);
		this.textOver.transform.localPosition += new Vector3(GameController.Instance.screenWidth / 2, 0f, 0f);
		
		Hashtable iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", gameFinishPosition);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", 0.9f);
        iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.MoveTo(this.textGame.gameObject, iTweenSettings);
		
		iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", overFinishPosition);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", 0.9f);
        iTweenSettings.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.MoveTo(this.textOver.gameObject, iTweenSettings);
		
		this.hunter.enabled = true;
		
		// The hunter starts half a screen plus its own x scale to the left and ends the same
		// distance to the right. With screenWidth 1024 and scale 100 it moves 1224 units in 5.5 s.
		Vector3 hunterFinishPosition = this.hunter.transform.localPosition + new Vector3(GameController.Instance.screenWidth / 2 + hunter.transform.localScale.x, 0f, 0f);
		
		this.hunter.transform.localPosition = this.hunter.transform.localPosition - 
			new Vector3(GameController.Instance.screenWidth / 2 + hunter.transform.localScale.x, 0f, 0f);
		
        iTweenSettings = new Hashtable();
        iTweenSettings.Add("position", hunterFinishPosition);
        iTweenSettings.Add("islocal", true);
        iTweenSettings.Add("time", 5.5f);
        iTweenSettings.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(this.hunter.gameObject, iTweenSettings);
        
		// The scene load is requested at 4 s, before the 5.5 s hunter tween would finish.
		yield return new WaitForSeconds(3.5f);
		
        GameController.Instance.currentMusic.Stop();
		
		yield return new WaitForSeconds(0.5f);
		
        GameController.Instance.LoadLevel("MapScene", 1f);
        Destroy(this.gameObject);
		
	}
}
