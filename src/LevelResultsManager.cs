/*
 * Fills the end-of-level results dialog and animates its two checkmarks. Init fits the dialog on
 * its first run and shows the win or fail artwork according to the status. It marks the amulet
 * check when levelPartsToSave equals levelPartsSaved, marks the star check when at least one star
 * was earned, and localizes the score. Both marks are then hidden and punch-scaled by iTween one
 * second apart. iTween's start and complete callbacks call EnableSprite and FixSprite on this
 * object, passing the sprite.
 */
using UnityEngine;
using System.Collections;

public class LevelResultsManager : MonoBehaviour
{

    public UILocalize scores;
    public UISprite amuletCheckpoint;
    public UISprite starsCheckpoint;
    
    /// <summary>
    /// Keeps InitDialogToScreen to the first Init, so repeated calls do not fit the dialog again.
    /// </summary>
    private bool sizeInited = false;

	public void Init( LevelDialog levelDialog ) {
        if( !sizeInited ) {
            DialogsController.Instance.InitDialogToScreen( this.gameObject );
            sizeInited = true;
        }

        if( levelDialog.status == "success" ) {
            levelDialog.characters_win.enabled = true;
            levelDialog.professor_win.enabled = true;
        }
        else {
            levelDialog.professor_fail.enabled = true;
        }

        UDebug.Log( "GameController.Instance.levelPartsToSave = " + GameController.Instance.levelPartsToSave );
        UDebug.Log( "GameController.Instance.levelPartsSaved = " + GameController.Instance.levelPartsSaved );
        UDebug.Log( "levelDialog.stars = " + levelDialog.stars );

        if( GameController.Instance.levelPartsToSave == GameController.Instance.levelPartsSaved ) {
            amuletCheckpoint.spriteName = "checkbox_mark";
        }
        else {
            amuletCheckpoint.spriteName = "checkbox_mark_cross";
        }

        if( levelDialog.stars > 0 ) {
            starsCheckpoint.spriteName = "checkbox_mark";
        }
        else {
            starsCheckpoint.spriteName = "checkbox_mark_cross";
        }

        scores.values = new string[] { GameController.Instance.levelFinishedPoints.ToString() };
        scores.Localize();

		


        // Hidden here so each mark first appears when its tween starts, through EnableSprite.
        amuletCheckpoint.enabled = false;
        starsCheckpoint.enabled = false;

        // Set to native size first so the punch amount, 1.8 times the local scale, is relative to
        // that size.
        amuletCheckpoint.MakePixelPerfect();

        Hashtable ht = new Hashtable();
        ht.Add( "amount", amuletCheckpoint.transform.localScale * 1.8f );
        ht.Add( "islocal", true );
        // Starts after 2 s and runs for 1.5 s; the star mark uses a 3 s delay, so the two appear
        // one after the other.
        ht.Add( "delay", 2f );
        ht.Add( "time", 1.5f );
        ht.Add( "onstart", "EnableSprite" );
        ht.Add( "onstarttarget", this.gameObject );
        ht.Add( "onstartparams", amuletCheckpoint );
        ht.Add( "oncomplete", "FixSprite" );
        ht.Add( "oncompletetarget", this.gameObject );
        ht.Add( "oncompleteparams", amuletCheckpoint );
        iTween.PunchScale( amuletCheckpoint.gameObject, ht );



        starsCheckpoint.MakePixelPerfect();
        ht = new Hashtable();
        ht.Add( "amount", starsCheckpoint.transform.localScale * 1.8f );
        ht.Add( "islocal", true );
        ht.Add( "delay", 3f );
        ht.Add( "time", 1.5f );
        ht.Add( "onstart", "EnableSprite" );
        ht.Add( "onstarttarget", this.gameObject );
        ht.Add( "onstartparams", starsCheckpoint );
        ht.Add( "oncomplete", "FixSprite" );
        ht.Add( "oncompletetarget", this.gameObject );
        ht.Add( "oncompleteparams", starsCheckpoint );
        iTween.PunchScale( starsCheckpoint.gameObject, ht );
	}

    private void EnableSprite( UISprite sprite ) {
        sprite.enabled = true;
    }

    /// <summary>
    /// Restores the sprite's native pixel size once its punch ends.
    /// </summary>
    private void FixSprite( UISprite sprite ) {
        sprite.MakePixelPerfect();
    }
}
