/*
 * Shows one level's button on the map. StartNow hides the icon when its location is missing;
 * otherwise Init scales child positions once, picks the normal or active placeholder by comparing
 * levelID with the player's maxLevel, and calls InitData. InitData fills in the number, the stars
 * and at most one avatar: the player's own on their current level, or a friend whose maxLevel is
 * levelID plus 1. The avatar object is kept in friendAvatarIcon and replaced on each InitData. A
 * click opens the level dialog in "prelevel" mode with this icon attached.
 */
using UnityEngine;

public class LevelIconManager : MonoBehaviour  
{
	public int locationID;
	public int levelID;
	
	public UILabel num;
	public UISprite starsSprite;
	public UISprite iconSprite;
	public UISprite iconSpriteMaxBack;
	public UISprite iconSpriteMaxBackAnim;
	public GameObject leveliconFriendPrefab;
	
	public string avatarPosition; // l, r or n

	private bool inited;
	/// <summary>
	/// Holds the avatar made by the last InitData, so it can be destroyed before a new one is made
	/// and repeated calls keep at most one.
	/// </summary>
	private GameObject friendAvatarIcon;

	private BoxCollider bc;

	//---------------------------------------

	void Awake()
	{
		// The collider is scaled once, on Awake.
		bc = gameObject.GetComponent<BoxCollider>();
        bc.size *= GameController.Instance.dialogsMulty;
	}

	/// <summary>
	/// Uses bc, which is set in Awake, so this must not run before Awake.
	/// </summary>
	public void StartNow()
	{
		if (GameController.Instance.GetLocation(locationID) != null)
		{
			bc.enabled = true;

			Init();
		}
		else
		{
			bc.enabled = false;
			NGUITools.SetActive(gameObject, false);
		}
	}

	void Init()
	{
		// Positions are scaled in place, so they must be scaled only once.
		if (!inited)
		{
			inited = true;
			InitPositionsToScreen();
			num.height = Mathf.RoundToInt(num.height * GameController.Instance.dialogsMulty);
		}
		
		// Levels that do not exist or are beyond maxLevel are hidden and cannot be clicked.
		if (GameController.Instance.GetLevel(levelID) != null && levelID <= UserController.Instance.maxLevel)	
		{
			iconSprite.enabled = true;

			iconSprite.spriteName = "level_placeholder_normal";
			iconSprite.MakePixelPerfect();

			iconSpriteMaxBack.enabled = false;
			iconSpriteMaxBackAnim.enabled = false;
		}
		else
		{
			// Execution goes on after hiding: the max-level check and InitData below still run on
			// the inactive object.
			bc.enabled = false;
			NGUITools.SetActive(gameObject, false);
		}


        // is Active == max level
        if (GameController.Instance.GetLevel(levelID) != null && levelID == UserController.Instance.maxLevel)
        {
            // A level equal to maxLevel also passed the check above, so this replaces the normal
            // placeholder. With maxLevel 12, level 12 gets the active sprite and the animated
            // back, while level 11 keeps the normal one.
            iconSprite.enabled = true;
			iconSprite.spriteName = "level_placeholder_active";
			iconSprite.MakePixelPerfect();
			
			iconSpriteMaxBack.enabled = true;
			iconSpriteMaxBack.MakePixelPerfect();
			NGUITools.SetActive(iconSpriteMaxBackAnim.gameObject, true);
			iconSpriteMaxBackAnim.enabled = true;
        }

		InitData();
	}

	private void InitData()
	{
		num.text = levelID.ToString();

		if (GameController.Instance.GetLevel(levelID) != null && GameController.Instance.GetLevel(levelID).isOpen && GameController.Instance.GetLevel(levelID).userStars > 0)
		{
			// The sprite name comes from the star count, so 3 stars selects "stars_3".
			starsSprite.enabled = true;
			starsSprite.spriteName = "stars_" + GameController.Instance.GetLevel(levelID).userStars;

			starsSprite.MakePixelPerfect();
		}
		else
		{
			starsSprite.enabled = false;
		}

		
		Friend frnd = null;
	
		// This return comes before the old avatar is destroyed, so a previous avatar stays in
		// place when the level is missing.
		if (GameController.Instance.GetLevel(levelID) == null)
		{
			Debug.LogError("[LevelIconManager] [init Data] ERROR! GameController.Instance.GetLevel(this.levelID) is NULL");
			return;
		}

		if (GameController.Instance.GetLevel(levelID).friendsOnLevel != null)
		{
			foreach (Friend f in GameController.Instance.GetLevel(levelID).friendsOnLevel)
			{
				if (GameController.Instance.friends.ContainsKey(f.fid))
				{
					// A friend is shown on the level they have just completed, which is their
					// maxLevel minus 1. The first match wins.
					if (GameController.Instance.friends[f.fid].maxLevel == levelID + 1)
					{
						frnd = GameController.Instance.friends[f.fid];
						break;
					}
				}
			}
		}

		GameObject newFriendAvatarIcon = null;
		if (friendAvatarIcon != null)
			Destroy(friendAvatarIcon);

		// In leveFinishedMode the player's avatar marks finishedLevel instead of maxLevel.
		int lastLevel = UserController.Instance.maxLevel;
		
		if (GameController.Instance.mapBackground.leveFinishedMode)
			lastLevel = UserController.Instance.finishedLevel;

		// The player's own avatar takes priority over a friend on the current level.
		if (UserController.Instance.isFB && lastLevel == levelID)
		{
			newFriendAvatarIcon = (GameObject)Instantiate(leveliconFriendPrefab);
			newFriendAvatarIcon.transform.parent = transform;
			newFriendAvatarIcon.transform.localScale = Vector3.one;
			LeveliconFriendManager lifm = newFriendAvatarIcon.GetComponent<LeveliconFriendManager>();
			
			// When the player's own fbID is not among friends, the avatar is still created but
			// gets no friendData.
			if ((GameController.Instance.friends != null) && (GameController.Instance.friends.ContainsKey(UserController.Instance.fbID)))
			{
				frnd = GameController.Instance.friends[UserController.Instance.fbID];
				lifm.friendData = frnd;
			}
		}
		else if (frnd != null)
		{
			newFriendAvatarIcon = (GameObject)Instantiate(leveliconFriendPrefab);
			newFriendAvatarIcon.transform.parent = transform;
			newFriendAvatarIcon.transform.localScale = Vector3.one;
			LeveliconFriendManager lifm = newFriendAvatarIcon.GetComponent<LeveliconFriendManager>();
			lifm.friendData = frnd;
		}
		friendAvatarIcon = newFriendAvatarIcon;
				
		if (newFriendAvatarIcon != null)
		{
            float multy = GameController.Instance.dialogsMulty;
            // At a multiplier of 1, the avatar offsets use 0.9 instead.
            if (multy == 1)
            {
                multy = 0.9f;
            }
			// With dialogsMulty 1.5 the avatar sits 97.5 units below the icon; with 1 it sits 58.5
			// units below, because multy becomes 0.9.
			newFriendAvatarIcon.transform.localPosition = new Vector3(0, -65 * multy, -1);
			// avatarPosition "l" or "r" places the avatar beside the icon. Any other value places
			// it below.
			if (avatarPosition == "l")
				newFriendAvatarIcon.transform.localPosition = new Vector3(-95 * multy, 0, -1);
			if (avatarPosition == "r")
				newFriendAvatarIcon.transform.localPosition = new Vector3(95 * multy, 0, -1);
		}
	}

	//------------------
	
	void InitPositionsToScreen()
	{ 
		Vector3 origin = new Vector3(0, 0, 0);
		
		// The list includes this object's own transform, so the root is scaled too unless it sits
		// at the origin.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform curTransform in transforms)
		{
			// Cloned child icons keep their positions, and children sitting at the origin are
			// skipped.
			if (curTransform.gameObject.name != "Levelicon(Clone)")
			{
				if (curTransform.transform.localPosition.magnitude != origin.magnitude)
				{
					Vector3 newPos = curTransform.transform.localPosition;
                    // Each coordinate is rounded after scaling, so 33 at a multiplier of 1.5
                    // becomes 50, not 49.5.
                    newPos.x = Mathf.Round(newPos.x * GameController.Instance.dialogsMulty);
					newPos.y = Mathf.Round(newPos.y * GameController.Instance.dialogsMulty);
					curTransform.transform.localPosition = newPos;
					
					NGUITools.MakePixelPerfect(curTransform.transform);
				}
			}
		}
	}
	
	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);

		// All three fields are set before Show, so the dialog has the level, its mode and this
		// icon when it opens.
		LevelDialog newDialog = DialogsController.Instance.GetLevelDialog();
		newDialog.levelID = levelID;
		newDialog.mode = "prelevel";
        newDialog.levelIcon = this;	
        DialogsController.Instance.Show(newDialog.gameObject);
	}
}
