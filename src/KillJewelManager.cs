/*
 * Plays a removal animation for one jewel and then takes that jewel off the board. DoStart picks
 * one coroutine from killType and the jewel's own colorbox, bomb and fiery flags. Most coroutines
 * first call RemoveFromJewels, then animate the jewel's sprite and overlay sprites for some
 * frames, call KillJewel to drop and recycle the jewel's manager, and finally destroy this
 * component. DoEffectOnly plays the lightning overlay alone and leaves the jewel in play. All
 * coroutines drive the sprites, overHolder and overlay animators owned by jewelManager.
 */
using System;
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class KillJewelManager : MonoBehaviour

{



	/// <summary>
	/// The jewel being removed; every coroutine reads and changes its sprites and transforms.
	/// </summary>
	public JewelManager jewelManager;

	

	/// <summary>
	/// DoStart compares this to "byfinishweapon", "bycolorbox" and "bybomb"; any other value falls
	/// through to the standard animation.
	/// </summary>
	public string killType;

	

	private UISpriteAnimation addAnimation;

	

	/// <summary>
	/// Checks run in a fixed order: killType "byfinishweapon" first, then the jewel's own colorbox,
	/// bomb and fiery flags, and only then killType "bycolorbox" or "bybomb". A bomb jewel hit by a
	/// color box therefore explodes as a bomb and shows no lightning. doNotAffectFields is passed
	/// on only by the bomb and star bomb branches.
	/// </summary>
	public void DoStart (List<Field> doNotAffectFields = null)

	{

		Jewel j = jewelManager.Jewel;

		UDebug.Log ("field = " + jewelManager.Jewel.fieldId + " j = " + j + " | j.jewelType = " + j.jewelType);

		if (killType == "byfinishweapon") {

			JewelsController.Instance.levelMap.AddScores (jewelManager.tr.localPosition, Config.reward_for_moves_remains);

			StartCoroutine (FinishWeaponKillAnimation ());

		}

		else if (j != null && j.jewelType == JewelTypes.colorbox) {

			StartCoroutine (ColorboxKillAnimation ());

		} else if (j != null && j.bomb) {

			SoundEffectsController.Instance.PlayEffect (soundEffectsTypes.game_use_bomb);

			// The bomb flag is cleared before DoBombOnJewels runs, so the jewel is no longer
			// marked as a bomb while the blast is processed.
			jewelManager.Jewel.bomb = false;

			JewelsController.Instance.DoBombOnJewels (jewelManager.Jewel, doNotAffectFields);

			StartCoroutine (BombKillAnimation());

		} else if (j != null && j.fiery) {

			SoundEffectsController.Instance.PlayEffect (soundEffectsTypes.game_use_star_bomb);

			jewelManager.Jewel.fiery = false;

			// StartCoroutine runs StarBombKillAnimation at once up to its first yield. That first
			// part still reads Jewel.fieldId and calls RemoveFromJewels before DoStarBombOnJewels
			// and SetJewelId(-1) run here.
			int fieldId = jewelManager.Jewel.fieldId;

			StartCoroutine (StarBombKillAnimation(doNotAffectFields));

			JewelsController.Instance.DoStarBombOnJewels (fieldId, doNotAffectFields);

			JewelsController.Instance.levelMap.fields[fieldId].SetJewelId (-1);

		} else if (killType == "bycolorbox") {

			StartCoroutine (ByColorBoxKillAnimation ());

		} else if (killType == "bybomb") {

			StartCoroutine (ByBombKillAnimation ());

		} else {

			StartCoroutine (StandartKillAnimation ());

		}

	}

	

	/// <summary>
	/// Only "bycolorbox" has an effect-only path. For any other killType nothing starts, and this
	/// component stays attached.
	/// </summary>
	public void DoEffectOnly ()

	{

		if (killType == "bycolorbox") {

			StartCoroutine (ByColorBoxAnimationOnly ());

		}

	}

	

	IEnumerator StandartKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		jewelManager.sprite.depth = 10;

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver.enabled = true;

		jewelManager.spriteOver.MakePixelPerfect ();

		jewelManager.spriteOverAnim.enabled = true;

		jewelManager.spriteOverAnim.namePrefix = "remove_effect_";

		jewelManager.spriteOverAnim.Reset ();

		// Ten frames at -0.05 each take a fully opaque sprite down to 0.5 alpha, while the overlay
		// plays "remove_effect_" frames.
		for (int i = 0; i < 10; i++) {

			yield return new WaitForEndOfFrame ();

			jewelManager.sprite.alpha -= 0.05f;

		}

		// Alpha and the overlays are restored before KillJewel recycles the object, so a reused
		// jewel does not start half faded.
		jewelManager.sprite.alpha = 1f;

		jewelManager.spriteOver.enabled = false;

		jewelManager.spriteOverAnim.enabled = false;

		KillJewel ();

		Destroy (this);

	}

	

	/// <summary>
	/// The jewel's own sprite is hidden and the overlay plays once through. The loop waits until
	/// the animator stops, and do-while always waits at least one frame.
	/// </summary>
	IEnumerator ByBombKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		jewelManager.sprite.depth = 10;

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver.enabled = true;

		jewelManager.spriteOverAnim.enabled = true;

		jewelManager.spriteOverAnim.loop = false;

		// The frame prefix depends on the jewel's look; for example visualType 3 gives
		// "an_jewel3_".
		jewelManager.spriteOverAnim.namePrefix = "an_jewel" + jewelManager.Jewel.visualType + "_";

		jewelManager.spriteOverAnim.Reset ();

		jewelManager.sprite.alpha = 0f;

		do {

			yield return new WaitForEndOfFrame ();

		} while (jewelManager.spriteOverAnim.isPlaying);

		jewelManager.sprite.alpha = 1f;

		jewelManager.spriteOver.enabled = false;

		jewelManager.spriteOverAnim.enabled = false;

		KillJewel ();

		Destroy (this);

	}

	

	/// <summary>
	/// Same fade and overlay as the standard removal. The score for this kill is already added in
	/// DoStart.
	/// </summary>
	IEnumerator FinishWeaponKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		jewelManager.sprite.depth = 10;

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver.enabled = true;

		jewelManager.spriteOver.MakePixelPerfect ();

		jewelManager.spriteOverAnim.enabled = true;

		jewelManager.spriteOverAnim.namePrefix = "remove_effect_";

		jewelManager.spriteOverAnim.Reset ();

		for (int i = 0; i < 10; i++) {

			yield return new WaitForEndOfFrame ();

			jewelManager.sprite.alpha -= 0.05f;

		}

		jewelManager.sprite.alpha = 1f;

		jewelManager.spriteOver.enabled = false;

		jewelManager.spriteOverAnim.enabled = false;

		KillJewel ();

		Destroy (this);

	}

	

	/// <summary>
	/// Same ten-frame fade as the standard removal, but with "bomb_explosion_" frames and without
	/// MakePixelPerfect.
	/// </summary>
	IEnumerator BombKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		jewelManager.sprite.depth = 10;

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver.enabled = true;

		jewelManager.spriteOverAnim.enabled = true;

		jewelManager.spriteOverAnim.namePrefix = "bomb_explosion_";

		jewelManager.spriteOverAnim.Reset ();

		for (int i = 0; i < 10; i++) {

			yield return new WaitForEndOfFrame ();

			jewelManager.sprite.alpha -= 0.05f;

		}

		jewelManager.sprite.alpha = 1f;

		jewelManager.spriteOver.enabled = false;

		jewelManager.spriteOverAnim.enabled = false;

		KillJewel ();

		Destroy (this);

	}

	

	IEnumerator StarBombKillAnimation (List<Field> doNotAffectFields = null)

	{

		jewelManager.sprite.depth = 10;

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver.enabled = true;

		jewelManager.spriteOverAnim.enabled = true;

		jewelManager.spriteOverAnim.namePrefix = "bomb_explosion_";

		jewelManager.spriteOverAnim.Reset ();

		// Four star parts are spawned from the play area's pool, parented to the play area and
		// placed at this jewel's position. Each is then sent along one axis.
		StarBombPartManager starManager1 = GameLevelController.Instance.playArea.starBombPartManager.Spawn ();

		starManager1.transform.parent = GameLevelController.Instance.playArea.transform;

		starManager1.transform.localScale = Vector3.one;

		starManager1.transform.localPosition = transform.localPosition;

		StarBombPartManager starManager2 = GameLevelController.Instance.playArea.starBombPartManager.Spawn ();

		starManager2.transform.parent = GameLevelController.Instance.playArea.transform;

		starManager2.transform.localScale = Vector3.one;

		starManager2.transform.localPosition = transform.localPosition;

		StarBombPartManager starManager3 = GameLevelController.Instance.playArea.starBombPartManager.Spawn ();

		starManager3.transform.parent = GameLevelController.Instance.playArea.transform;

		starManager3.transform.localScale = Vector3.one;

		starManager3.transform.localPosition = transform.localPosition;

		StarBombPartManager starManager4 = GameLevelController.Instance.playArea.starBombPartManager.Spawn ();

		starManager4.transform.parent = GameLevelController.Instance.playArea.transform;

		starManager4.transform.localScale = Vector3.one;

		starManager4.transform.localPosition = transform.localPosition;

		Field currentField = JewelsController.Instance.levelMap.GetFieldById (jewelManager.Jewel.fieldId);

		// Each distance reaches one field past the board edge. For example, with mapWidth 9, x 2
		// and fieldSize 80, toLeft is 240 and toRight is 640.
		float toLeft = (currentField.x + 1) * GameLevelController.Instance.fieldSize;

		float toRight = (JewelsController.Instance.levelMap.mapWidth - currentField.x + 1) * GameLevelController.Instance.fieldSize;

		float toTop = (currentField.y + 1) * GameLevelController.Instance.fieldSize;

		float toBottom = (JewelsController.Instance.levelMap.mapHeight - currentField.y + 1) * GameLevelController.Instance.fieldSize;

		Vector3 cPos = currentField.fManager.tr.localPosition;

		starManager1.GoToPoint (new Vector3 ((cPos.x - toLeft), cPos.y, cPos.z));

		// The rotations point each part the way it travels: 180 for left, 0 for right, 90 for up
		// and -90 for down.
		starManager1.transform.localRotation = Quaternion.Euler (0, 0, 180);

		starManager2.GoToPoint (new Vector3 ((cPos.x + toRight), cPos.y, cPos.z));

		starManager2.transform.localRotation = Quaternion.Euler (0, 0, 0);

		starManager3.GoToPoint (new Vector3 (cPos.x, cPos.y + toTop, cPos.z));

		starManager3.transform.localRotation = Quaternion.Euler (0, 0, 90);

		starManager4.GoToPoint (new Vector3 (cPos.x, cPos.y - toBottom, cPos.z));

		starManager4.transform.localRotation = Quaternion.Euler (0, 0, -90);

		int fieldId = jewelManager.Jewel.fieldId;

		Field f = JewelsController.Instance.levelMap.GetFieldById (fieldId);

		// This runs after Jewel.fieldId has been read and still before the first yield, so the
		// jewel has left the jewel list before DoStarBombOnJewels runs in DoStart.
		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		for (int i = 0; i < 10; i++) {

			yield return new WaitForEndOfFrame ();

			jewelManager.sprite.alpha -= 0.05f;

		}

		jewelManager.sprite.alpha = 1f;

		jewelManager.spriteOver.enabled = false;

		jewelManager.spriteOverAnim.enabled = false;

		KillJewel ();

		Destroy (this);

	}

	

	IEnumerator ColorboxKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		yield return new WaitForEndOfFrame ();

		// Ten steps take 0.7 off alpha and grow the scale by 1.05^10, about 1.63 times, one step
		// per frame.
		for (int i = 10; i > 0; i--) {

			jewelManager.sprite.alpha -= 0.07f;

			jewelManager.tr.localScale *= 1.05f;

			yield return new WaitForEndOfFrame ();

		}

		yield return new WaitForEndOfFrame ();

		KillJewel ();

		Destroy (this);

	}

	

	IEnumerator ByColorBoxKillAnimation ()

	{

		JewelsController.Instance.RemoveFromJewels (jewelManager.jewelId);

		

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver2.enabled = true;

		// The lightning is drawn 1000 depth units above the jewel so it shows over nearby jewels.
		jewelManager.spriteOver2.depth = jewelManager.sprite.depth + 1000;

		jewelManager.spriteOverAnim2.enabled = true;

		jewelManager.spriteOverAnim2.loop = false;

		jewelManager.spriteOverAnim2.namePrefix = "lightning_00";

		jewelManager.spriteOverAnim2.Reset ();

		// The lightning is offset up and to the right, scaled by dialogsMulty; with 1.5 the offset
		// is (135, 225). It is moved back to zero after the animation ends.
		jewelManager.spriteOver2.transform.localPosition += new Vector3 (90f, 150f, 0f) * GameController.Instance.dialogsMulty;

		// The jewel keeps fading by 0.07 per frame for as long as the non-looping lightning plays.
		do {

			jewelManager.sprite.alpha -= 0.07f;

			yield return new WaitForEndOfFrame ();

		} while (jewelManager.spriteOverAnim2.isPlaying);

		yield return new WaitForEndOfFrame ();

		jewelManager.spriteOver2.transform.localPosition = Vector3.zero;

		KillJewel ();

		Destroy (this);

	}

	

	/// <summary>
	/// Plays the same lightning as ByColorBoxKillAnimation, but without RemoveFromJewels, fading or
	/// KillJewel. It then hides spriteOver2 and removes only this component, so the jewel stays on
	/// the board.
	/// </summary>
	IEnumerator ByColorBoxAnimationOnly ()

	{

		jewelManager.overHolder.localScale = Vector3.one;

		jewelManager.spriteOver2.enabled = true;

		jewelManager.spriteOver2.depth = jewelManager.sprite.depth + 1000;

		jewelManager.spriteOverAnim2.enabled = true;

		jewelManager.spriteOverAnim2.loop = false;

		jewelManager.spriteOverAnim2.namePrefix = "lightning_00";

		jewelManager.spriteOverAnim2.Reset ();

		jewelManager.spriteOver2.transform.localPosition += new Vector3 (90f, 150f, 0f) * GameController.Instance.dialogsMulty;

		do {

			yield return new WaitForEndOfFrame ();

		} while (jewelManager.spriteOverAnim2.isPlaying);

		yield return new WaitForEndOfFrame ();

		jewelManager.spriteOver2.transform.localPosition = Vector3.zero;

		jewelManager.spriteOver2.enabled = false;

		Destroy (this);

	}

	

	/// <summary>
	/// Removes the jewel's entry from levelMap.jewelsManagers by jewelId and then returns the
	/// manager's object through Recycle.
	/// </summary>
	private void KillJewel ()

	{

		JewelsController.Instance.levelMap.jewelsManagers.Remove (jewelManager.jewelId);

		if (jewelManager != null) {

			jewelManager.Recycle ();

		}

	}

}
