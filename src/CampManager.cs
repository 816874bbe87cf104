/*
 * Shows the camp screen: two side-by-side backgrounds in a clipped panel, a close button, a title
 * and item sprites. On the first Show, sizes and positions are scaled once to the screen height.
 * Background images are loaded from local storage until both are found. Every Show re-aligns the
 * view and tints items by progress. Items call OnItemClick to place the shared tooltip.
 */
using UnityEngine;

public class CampManager : MonoBehaviour 
{
	public UIPanel panel;
	public UITexture background1;
	public UITexture background2;
	public GameObject closeButton;
    public GameObject woodenTitle;

	public UISprite newSprite;

	public CampItemManager[] items;

	public TooltipManager tooltip;
	//---------------------------------------

	private bool positionsInited;
	/// <summary>
	/// Set only once the second background file is found, so a later Show retries loading both.
	/// </summary>
	private bool texturesInited;


	private int originalWidth = 2346;
	private int originalWidth2 = 2335;
	private int originalHeight = 2160;

	private int startHeight = 1280;
    //------------------------------------------
	
	public void Show() 
	{	
		if (!positionsInited)
		{
			// Example: screen height 1080 gives scale 1080/2160 = 0.5, so background1 becomes 1173
			// by 1080.
			float backgroundScale = GameController.Instance.screenHeight / (float)originalHeight;

			background1.width = Mathf.RoundToInt(originalWidth * backgroundScale);
			background1.height = Mathf.RoundToInt(originalHeight * backgroundScale);

			background2.width = Mathf.RoundToInt(originalWidth2 * backgroundScale);
			background2.height = Mathf.RoundToInt(originalHeight * backgroundScale);

            BoxCollider boxCollider = background1.gameObject.GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(background1.width, background1.height, 0);
            
            boxCollider = background2.gameObject.GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(background2.width, background2.height, 0);
            
			// Centres are half of both widths apart, which puts background2 against background1's
			// right edge, overlapping by one pixel.
			background2.transform.localPosition = new Vector3((background1.width + background2.width) * 0.5f - 1, 0, 0);
			
            closeButton.transform.localPosition = new Vector3(GameController.Instance.screenWidth * 0.48f, GameController.Instance.screenHeight * 0.48f, 0);
            closeButton.transform.localScale *= GameController.Instance.dialogsMulty;
		}
        
		if (!texturesInited)
		{
			InitTextures();
		}

        // The offset here and clipRange.x below are the same amount with opposite signs; e.g.
        // background width 1173 and screen width 800 give 186.5.
        transform.localPosition = new Vector3((background1.width - GameController.Instance.screenWidth) * -0.5f, 0, 0);
		
		Vector4 clipRange = panel.clipRange;
		clipRange.x = (background1.width - GameController.Instance.screenWidth) * 0.5f;
		clipRange.y = 0;
		clipRange.z = GameController.Instance.screenWidth;
		clipRange.w = GameController.Instance.screenHeight;
		panel.clipRange = clipRange;
		
		Vector2 clipOffset = panel.clipOffset;
		clipOffset.x = 0;
		// Resetting clipOffset makes each Show start from the same horizontal view.
		panel.clipOffset = clipOffset;

		
		// Item layout scales relative to a background height of 1000; e.g. height 1080 gives 1.08.
		float itemScale = background1.height / 1000f;

		// Scaling multiplies the current values, so it runs only on the first Show; repeating it
		// would compound.
		if (!positionsInited)
		{
			woodenTitle.transform.localPosition *= itemScale;
		}
		
		// Example: maxLevel 25 gives ceil(2.5) = 3, so only items with id below 3 (the first two)
		// are lit and the rest are dimmed.
		int opened = Mathf.RoundToInt(Mathf.Ceil(UserController.Instance.maxLevel / 10f));
		for (int i = 0; i < items.Length; i++)
		{
			items[i].itemId = i + 1;

			if (!positionsInited)
			{
				items[i].transform.localPosition *= itemScale;
				items[i].sprite.width = Mathf.RoundToInt(items[i].sprite.width * itemScale);
				items[i].sprite.height = Mathf.RoundToInt(items[i].sprite.height * itemScale);
                items[i].collider.size *= itemScale;
			}
			if (i + 1 < opened)
			{
				items[i].sprite.color = Color.white;
				items[i].sprite.alpha = 1;
			}
			else
			{
				items[i].sprite.color = new Color(0.1f, 0.1f, 0.1f);
				items[i].sprite.alpha = 0.5f;
			}
		}



		panel.enabled = true;
		positionsInited = true;
        NGUITools.SetActive(closeButton, true);
	}

	public void OnItemClick(int id)
	{
		GameController.Instance.UserActive();

		// The anchor sits 30 units above the item. It is kept at least 140 from the left edge and
		// 140 short of three quarters of the combined width. It stays at least 170 below the top,
		// all scaled by dialogsMulty.
		int halfWidth = background1.width / 2;
		int halfHeight = background1.height / 2;

		// Ids start at 1, so id - 1 indexes the items array.
		Vector3 newPos = items[id - 1].transform.localPosition + new Vector3(0, 30, 0) * GameController.Instance.dialogsMulty;
		if (newPos.x < halfWidth * (-1) + 140 * GameController.Instance.dialogsMulty)
			newPos.x = halfWidth * (-1) + 140 * GameController.Instance.dialogsMulty;

		if (newPos.x > (background1.width + background2.width) * 0.75f - 140 * GameController.Instance.dialogsMulty)
			newPos.x = (background1.width + background2.width) * 0.75f- 140 * GameController.Instance.dialogsMulty;
		
		if (newPos.y > halfHeight - 170 * GameController.Instance.dialogsMulty)
			newPos.y = halfHeight - 170 * GameController.Instance.dialogsMulty;

		// The text key comes from the id; e.g. id 3 reads item_3_name.
		tooltip.SetText("item_" + id + "_name", new string[] {}, string.Empty, string.Empty);
		tooltip.Show(newPos, "top", 2.5f);
	}

	//------------------
	void InitTextures()
	{
		// Reads camp_background1.jpg and camp_background2.jpg from
		// persistentDataPath/CampBackgrounds/<device>/. rootUrl is only logged here.
		string device = retinaProAtlasController.realDeviceName;
	
		string rootUrl = ServerController.Instance.assetPathURL + Config.RESOURCES_PART_URL + "/camp/" + WWW.EscapeURL(device) + "/";
		
		Debug.Log("[InitTextures] rootUrl = " + rootUrl);

		Texture2D texture = null;

		for (int i = 1; i <=2; i++)
		{           
            string localFolder = "CampBackgrounds";
            string localFile = "camp_background" + i + ".jpg";

			string path = Application.persistentDataPath;
			string filePath = System.IO.Path.Combine(path, localFolder);
			filePath = System.IO.Path.Combine(filePath, device);
			filePath = System.IO.Path.Combine(filePath, localFile);

			if (System.IO.File.Exists(filePath))
			{
				texture = new Texture2D(256, 256, TextureFormat.DXT1, false);
				WWW www = new WWW("file://" + filePath);
				// The local file WWW is waited for here, without yielding.
				while (!www.isDone) { }
				texture = www.textureNonReadable;
				if (i == 1)
					background1.mainTexture = texture;
				if (i == 2)
				{
					background2.mainTexture = texture;
					texturesInited = true;
				}
			}
		}
	}
}
