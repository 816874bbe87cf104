/*
 * Flies an amulet sprite in two tweened legs. AnimateAmulet places it at a world start point,
 * shrinks it to a fifth of its scale and moves it outward while it grows. iTween's oncomplete then
 * calls AmuletAnimateStep2, which returns the sprite to finalScale at the local origin, and
 * AmuletAnimateFinished fires the weapon once every key part is collected.
 */
using System.Collections;
using UnityEngine;

public class AmuletAnimator : MonoBehaviour
{
	public UISprite sprite;

	/// <summary>
	/// Scale from before the initial shrink, restored by the second leg.
	/// </summary>
	private Vector3 finalScale;

	public void AnimateAmulet(Vector3 startPosition)
	{
		this.sprite.transform.position = startPosition;
		Vector3 localPosition = this.sprite.transform.localPosition;
		localPosition.z = 0f;
		this.sprite.transform.localPosition = localPosition;
		Vector3 localScale = this.sprite.transform.localScale;
		this.sprite.transform.localScale *= 0.2f;
		this.finalScale = localScale;
		TweenScale.Begin(this.sprite.gameObject, 1f, localScale * 1.6f);
		// Pushes x 25 scaled units further from centre and halves y; e.g. local (100, 80) with
		// dialogsMulty 2 targets (150, 40).
		if (localPosition.x > 0f)
		{
			localPosition.x += 25f * GameController.Instance.dialogsMulty;
		}
		else
		{
			localPosition.x -= 25f * GameController.Instance.dialogsMulty;
		}
		localPosition.y *= 0.5f;
		int speed = 350;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			if (Screen.width == 750 || Screen.width == 640)
			{
				speed = 250;
			}
		}
		Hashtable args = new Hashtable();
		args.Add("position", localPosition);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("speed", speed);
		// iTween calls this method name by message on oncompletetarget, so renaming
		// AmuletAnimateStep2 breaks the chain.
		args.Add("oncomplete", "AmuletAnimateStep2");
		args.Add("oncompletetarget", base.gameObject);
		iTween.MoveTo(this.sprite.gameObject, args);
	}

	private void AmuletAnimateStep2()
	{
		TweenScale.Begin(this.sprite.gameObject, 1f, this.finalScale);
		int speed = 350;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			if (Screen.width == 750 || Screen.width == 640)
			{
				speed = 250;
			}
		}
		Hashtable args = new Hashtable();
		args.Add("position", Vector3.zero);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("speed", speed);
		args.Add("oncomplete", "AmuletAnimateFinished");
		args.Add("oncompletetarget", base.gameObject);
		iTween.MoveTo(this.sprite.gameObject, args);
	}

	private void AmuletAnimateFinished()
	{
		if (GameLevelController.Instance.keyPartsCollected == GameLevelController.Instance.keyParts)
		{
			GameLevelController.Instance.playArea.weaponManager.DoWeapon(true);
			JewelsController.Instance.allowPlayerSwap = false;
		}
	}
}
