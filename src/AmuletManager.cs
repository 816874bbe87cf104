using UnityEngine;

/// <summary>
/// Key display in the level; sprite names follow "key&lt;type&gt;_background", "_p&lt;n&gt;" or
/// "_full".
/// </summary>
public class AmuletManager : MonoBehaviour
{
	public UISprite amuletHolder;

	public UISprite amuletBack;

	public UISprite[] amuletParts;

	private UISprite currentSprite;

	private Vector3 finalScale;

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
		// Fits the background into the holder minus 25 scaled units. Example: holder 200, multy 1,
		// back 175 gives 1.0, and iPhone@2x reduces that by 10%.
		this.corrector = ((float)this.amuletHolder.height - 25f * GameController.Instance.dialogsMulty) / (float)this.amuletBack.height;
		if (retinaProAtlasController.realDeviceName == "iPhone@2x")
		{
			this.corrector *= 0.9f;
		}
		this.amuletBack.width = Mathf.RoundToInt((float)this.amuletBack.width * this.corrector);
		this.amuletBack.height = Mathf.RoundToInt((float)this.amuletBack.height * this.corrector);
	}

	/// <summary>
	/// n is 1-based; amuletParts must hold at least n entries. Init must run first, because parts
	/// reuse corrector.
	/// </summary>
	public void EnablePart(int n)
	{
		this.amuletParts[n - 1].spriteName = "key" + GameLevelController.Instance.keyType + "_p" + n;
		this.amuletParts[n - 1].MakePixelPerfect();
		this.amuletParts[n - 1].enabled = true;
		this.amuletParts[n - 1].width = Mathf.RoundToInt((float)this.amuletParts[n - 1].width * this.corrector);
		this.amuletParts[n - 1].height = Mathf.RoundToInt((float)this.amuletParts[n - 1].height * this.corrector);
	}

	public void AnimateAmulet(int partN, Vector3 startPosition)
	{
		string text = "key" + GameLevelController.Instance.keyType;
		// Keys with fewer than two parts show the full key sprite in slot partN.
		if (GameLevelController.Instance.keyParts < 2)
		{
			text += "_full";
		}
		else
		{
			text = text + "_p" + partN;
		}
		UISprite uisprite = this.amuletParts[partN - 1];
		uisprite.spriteName = text;
		uisprite.enabled = true;
		uisprite.MakePixelPerfect();
		uisprite.width = Mathf.RoundToInt((float)uisprite.width * this.corrector);
		uisprite.height = Mathf.RoundToInt((float)uisprite.height * this.corrector);
		// Each call adds a new AmuletAnimator to the part object; nothing in the shown code
		// removes it.
		AmuletAnimator animuletAnimator = uisprite.gameObject.AddComponent<AmuletAnimator>();
		animuletAnimator.sprite = uisprite;
		animuletAnimator.AnimateAmulet(startPosition);
	}
}
