/*
 * Shows the collected key amulet. Init sets the background for the current keyType and computes
 * corrector, the scale factor that EnablePart and AnimateAmulet then apply to each part sprite, so
 * Init must run before either. AnimateAmulet also attaches an AmuletAnimator to the part so it
 * flies in from a start position.
 */
using UnityEngine;

public class AmuletManager : MonoBehaviour
{
	public UISprite amuletHolder;

	public UISprite amuletBack;

	public UISprite[] amuletParts;

	private UISprite currentSprite;

	private Vector3 finalScale;

	/// <summary>
	/// Set by Init; stays 1, leaving sizes unscaled, until Init runs.
	/// </summary>
	private float corrector = 1f;

	private void Start()
	{
		for (int i = 0; i < this.amuletParts.Length; i++)
		{
			this.amuletParts[i].enabled = false;
		}
	}

	public void Init()
	{
		this.amuletBack.spriteName = "key" + GameLevelController.Instance.keyType + "_background";
		this.amuletBack.MakePixelPerfect();
		// Fits the background into the holder minus 25 scaled units.
		this.corrector = (this.amuletHolder.height - 25f * GameController.Instance.dialogsMulty) / this.amuletBack.height;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			this.corrector *= 0.9f;
		}
		this.amuletBack.width = Mathf.RoundToInt(this.amuletBack.width * this.corrector);
		this.amuletBack.height = Mathf.RoundToInt(this.amuletBack.height * this.corrector);
	}

	public void EnablePart(int n)
	{
		// Parts are numbered from 1, so n indexes amuletParts at n - 1; n = 0 or n above the array
		// length throws.
		this.amuletParts[n - 1].spriteName = "key" + GameLevelController.Instance.keyType + "_p" + n;
		this.amuletParts[n - 1].MakePixelPerfect();
		this.amuletParts[n - 1].enabled = true;
		this.amuletParts[n - 1].width = Mathf.RoundToInt(this.amuletParts[n - 1].width * this.corrector);
		this.amuletParts[n - 1].height = Mathf.RoundToInt(this.amuletParts[n - 1].height * this.corrector);
	}

	public void AnimateAmulet(int partN, Vector3 startPosition)
	{
		string spriteName = "key" + GameLevelController.Instance.keyType;
		// With fewer than two key parts the whole key image is used instead of a part image.
		if (GameLevelController.Instance.keyParts < 2)
		{
			spriteName += "_full";
		}
		else
		{
			spriteName = spriteName + "_p" + partN;
		}
		UISprite part = this.amuletParts[partN - 1];
		part.spriteName = spriteName;
		part.enabled = true;
		part.MakePixelPerfect();
		part.width = Mathf.RoundToInt(part.width * this.corrector);
		part.height = Mathf.RoundToInt(part.height * this.corrector);
		AmuletAnimator animator = part.gameObject.AddComponent<AmuletAnimator>();
		animator.sprite = part;
		animator.AnimateAmulet(startPosition);
	}
}
