/*
 * One row in the gifts dialog. A string mode decides what its button does. InitMode sets the mode:
 * "get", "full" at the lives or booster limit, "timer" while a stored cooldown for that gift name
 * is running, and "sendback" once the gift is received. InitLineByMode turns the mode into button
 * text and opacity. DoAction claims the gift, sends one back, or shows a message. GetGift waits
 * for GiftsController's server flag, stores a cooldown, and deletes the gift. Refresh events and
 * Update re-run both init steps.
 */
using UnityEngine; 
using System.Collections;
using System; 
using System.Collections.Generic;
using System.Diagnostics;

public class GiftLineManager : MonoBehaviour {
	
    public UIPanel giftLinePanel; 
    public BoxCollider giftLineCollider; 
	public UITexture avatar; 
	public Material defMaterial;
	public UISprite giftSprite;
    public UILabel title;
	public UILocalize description;
	public UISprite button; 
	public UILocalize buttonTitle;
    public GameObject loading;
	
	public Gift gift;
	
	[HideInInspector]
	public GiftsDialog dialog;
	
	[HideInInspector]
	public int num;
	
	/// <summary>
	/// Holds "get", "full", "timer" or "sendback"; any other value, including null before Init,
	/// makes DoAction do nothing.
	/// </summary>
	private string mode;
	
	/// <summary>
	/// Time.time of the last countdown redraw, so Update rewrites the label at most every 0.2 s.
	/// </summary>
	private float lastTimerUpdate;
	
	EventHandler giftCallback;
	EventHandlerFriend avatarCallback;
	
	// Use this for initialization
	void Awake () {
		giftLinePanel.enabled = false;
		
		// The collider is scaled by the same dialogsMulty factor as the dialog, so its clickable
		// area still matches the row.
		giftLineCollider.size *= GameController.Instance.dialogsMulty;
		giftLineCollider.center *= GameController.Instance.dialogsMulty;
		
		StartCoroutine(EnablePanel());
	}
    
	IEnumerator EnablePanel () {
	
		yield return new WaitForSeconds(0.2f);
		
		// The panel is enabled only when fewer than 4 gifts exist and this row's num is below 4;
		// otherwise the UIPanel component is destroyed.
		if (GiftsController.Instance.gifts.Count < 4) {
			if (this.num < 4) {
				giftLinePanel.enabled = true;
			} else {
				Destroy(giftLinePanel);
			}
		} else {
			Destroy(giftLinePanel);
		}
		
		yield return new WaitForSeconds(0.2f);
        
		title.width = (int) (250 * GameController.Instance.dialogsMulty);
        this.description.GetComponent<UILabel>().width = (int) (250 * GameController.Instance.dialogsMulty);
		
	}
	
    public void Init() {
		UDebug.Log("name = " + gift.name);
		
		avatar.material = this.defMaterial;
		avatar.shader = Shader.Find("Unlit/Transparent Colored");
		
		// A gift with no sender gets no material and no picture request.
		if (this.gift.fromFriend != null) {
			if (avatarCallback == null) { 
				avatarCallback = new EventHandlerFriend(OnPlayerInitialized);
			}
			gift.fromFriend.GetFriendsTexture(avatarCallback);
		
			gift.fromFriend.Refresh();
		} else {
			avatar.material = null;
		}
		
		// InitMode must run first, because InitLineByMode only reads the mode it sets.
		this.InitMode();
		this.InitLineByMode();
	}
	
	public void DoAction () {
		
		// clickAllowed is shared by the dialog's rows. A claim clears it, so no row reacts to
		// clicks until GetGift sets it again 0.5 s after finishing.
		if (!dialog.clickAllowed) {
			return;
		} 
		
		if (mode == "get") {
			dialog.clickAllowed = false;
			StartCoroutine(GetGift());
		} else if (mode == "sendback") {
		    SendGiftBack();
		} else if (mode == "full") {
			SimpleMessageDialog dialogRef = DialogsController.Instance.GetSimpleMessageDialog();
			dialogRef.title = "TitleFullGifts";
			dialogRef.message = "DescriptionFullGifts";
			DialogsController.Instance.Show(dialogRef.gameObject, true, true);
		} else if (mode == "timer") {
			SimpleMessageDialog dialogRef = DialogsController.Instance.GetSimpleMessageDialog();
			dialogRef.title = "TitleTimerGifts";
			dialogRef.message = "DescriptionTimerGifts";
			DialogsController.Instance.Show(dialogRef.gameObject, true, true);
		}
	}
	
	IEnumerator GetGift() {
		// The row switches to "sendback" and redraws before the server replies, so once clicks are
		// allowed again the button sends a gift back.
		mode = "sendback";
		gift.received = true;
		InitLineByMode();
		
        FacebookController.Instance.DeleteAppRequest(this.gift.fullID);

		if (this.gift.name == "lives") { 
			GiftsController.Instance.getGiftResponce = false;
			ServerController.Instance.GetGift(this.gift.name, this.gift.fromFBID);
		} else {
			// A booster claim contacts the server only for a known booster below
			// Config.boostersLimit. Otherwise the flag is set at once, so the wait loop is skipped
			// but the cooldown is still stored.
			if (GameController.Instance.boosters.ContainsKey(this.gift.name) && GameController.Instance.boosters[this.gift.name].userCount < Config.boostersLimit) {
				GiftsController.Instance.getGiftResponce = false;
				ServerController.Instance.GetGift(this.gift.name, this.gift.fromFBID);
			} else {
				GiftsController.Instance.getGiftResponce = true;
			}
		}
		
		int respCounter = 0;
		// Polls every 0.1 s until the flag turns true; after 100 checks (about 10 s) each further
		// check also logs an error.
		while(!GiftsController.Instance.getGiftResponce) { 
			yield return new WaitForSeconds(0.1f);
			
			respCounter += 1;
			if (respCounter > 100) {
				UnityEngine.Debug.LogError("[GiftLineManager] [GetGift] error. No responce from server.");
			}
		}
		
		if (this.gift.name == "lives") { 
			ServerController.Instance.RefreshLives();
			// The cooldown is stored as an absolute end time, both in memory and in PlayerPrefs
			// under "<name>_gift_timer". For example, GetTime 1000 plus a livesTimeLimit of 3600
			// gives 4600.
			GiftsController.Instance.giftsTimer[this.gift.name] = GameController.Instance.GetTime() + Config.livesTimeLimit;
			PlayerPrefs.SetInt(this.gift.name + "_gift_timer", GiftsController.Instance.giftsTimer[this.gift.name]);
			PlayerPrefs.Save();
			ServerController.Instance.OnLivesInitedFake();
		} else {
			ServerController.Instance.RefreshItems();
			GiftsController.Instance.giftsTimer[this.gift.name] = GameController.Instance.GetTime() + Config.boosterTimeLimit;
			PlayerPrefs.SetInt(this.gift.name + "_gift_timer", GiftsController.Instance.giftsTimer[this.gift.name]);
			PlayerPrefs.Save();
			GameController.Instance.OnBoostersInitedFake();
		}
		
		GiftsController.Instance.DeleteGift(this.gift);
		
		GameController.Instance.giftsIcon.SetCount(GiftsController.Instance.gifts.Count);
		
		yield return new WaitForSeconds(0.5f);
		
		dialog.clickAllowed = true;
		
	}
	
	void SendGiftBack() {
		FacebookController.Instance.SendGiftToUser(gift.fromFBID, gift.name, 1);
		// After a gift is sent back, the row is removed from the dialog.
		dialog.RemoveLine(gameObject);
	}
	
	private void InitMode() {
		mode = "get";
		
		if (gift.name == "lives") {
			giftSprite.spriteName = "gift_extra_lives_icon";
			
			if (UserController.Instance.lives >= UserController.Instance.maxLives) {
				mode = "full";
			}
			// Each row subscribes once: lives rows to OnLivesRefresh, others to OnBoostersInited.
			// A non-null giftCallback marks that the subscription exists.
			if (giftCallback == null) {
				giftCallback = new EventHandler( LivesRefreshed );
				ServerController.Instance.OnLivesRefresh += giftCallback;
			}
		} else {
			giftSprite.spriteName = "gift_" + gift.name + "_icon";
			
			// A booster name missing from GameController.boosters is treated as full as well.
			if (!GameController.Instance.boosters.ContainsKey(gift.name) || GameController.Instance.boosters[gift.name].userCount >= Config.boostersLimit) {
				mode = "full";
			}
			if (giftCallback == null) {
				giftCallback =  new EventHandler( BoostersRefreshed );
				GameController.Instance.OnBoostersInited += giftCallback;
			}
		}
		
		if (gift.fromFriend != null && !string.IsNullOrEmpty(gift.fromFriend.name)) {
            title.text = "From " + gift.fromFriend.name;
        }
        
        // The cooldown is checked only when the row would otherwise be "get". With a stored end of
        // 4600 and a current time of 4000, the difference is -600, so the row shows the timer.
        if (mode == "get" && GiftsController.Instance.giftsTimer != null && GiftsController.Instance.giftsTimer.ContainsKey(gift.name)) {
			
			UDebug.Log("Gift [this.gift.name] GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[this.gift.name] = " + (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[this.gift.name]));
			
			if (gift.name == "lives") {
				UDebug.Log("Config.livesTimeLimit = " + Config.livesTimeLimit);
				if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[this.gift.name] < 0) {
					mode = "timer";
				}
			} else {
			    if (GameController.Instance.GetTime() - GiftsController.Instance.giftsTimer[this.gift.name] < 0) {
			    	mode = "timer";
				}
			}
		}
        
        // A received gift overrides every other mode.
        if (gift.received) {
			mode = "sendback";
		}
		
		// mAllowCorrection acts as a one-time flag. The sprite is resized once to 1.1 times the
		// avatar height, or 50 on iPhone@2x. Example: avatar 60 and sprite 40 give a factor of
		// 1.65, so a 40x40 sprite becomes 66x66.
		if (giftSprite.mAllowCorrection) {
			
			giftSprite.MakePixelPerfect();
			
			int spriteSize = giftSprite.height;
        	int avatarSize = this.avatar.height;
			
			if (retinaProAtlasController.realDeviceName == "iPhone@2x")  {
				avatarSize = 50;
			}
		
			UDebug.Log("avatarSize = " + avatarSize);
			
			float sizeFactor = avatarSize * 1.1f / spriteSize;
        
			giftSprite.width = Mathf.RoundToInt(giftSprite.width * sizeFactor);
			giftSprite.height = Mathf.RoundToInt(giftSprite.height * sizeFactor);
			
			giftSprite.mAllowCorrection = false;
			
		}
        
	}
	
	private void InitLineByMode() {
		// The description is reset on every pass, so "text_maxLives" does not stay once the row
		// leaves "full".
		this.description.key = "accept_and_send_back";
		
		if (mode == "get") {
			button.alpha = 1f;
			buttonTitle.key = "btn_accept";
		}
		
		if (mode == "full") {
		    buttonTitle.key = "btn_accept";
			button.alpha = 0.5f;
			if (gift.name == "lives") {
				this.description.key = "text_maxLives";
			}
		}
		
		if (mode == "sendback") {
			buttonTitle.key = "btn_sendback";
			button.alpha = 1f;
		}
		
		if (mode == "timer") {
			// Timer mode clears the button key, and Update then writes the countdown into it.
			buttonTitle.key = String.Empty;
			button.alpha = 1f;
		}
		
		buttonTitle.Localize();
		
		UDebug.Log("this.mode = " + mode);
		
	}
	
	void OnPlayerInitialized(Friend fr) {
		if (avatar) {
			avatar.enabled = false;
			avatar.material = null;
			avatar.mainTexture = fr.GetFriendsTexture(PicSize.Normal);
			UDebug.Log("this.avatar.mainTexture.height = " + this.avatar.mainTexture.height);
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			// Multiplies the current widget size by dialogsMulty each time the callback runs; the
			// listener is removed right after.
			avatar.width = Mathf.RoundToInt(avatar.width * GameController.Instance.dialogsMulty);
			avatar.height = Mathf.RoundToInt(avatar.height * GameController.Instance.dialogsMulty);
			avatar.enabled = true;
			
		    StartCoroutine(ReinitAvatarTexture());
		}
		
		if (avatarCallback != null) { 
			this.gift.fromFriend.RemoveListener(avatarCallback);
		}
	}
    
	/// <summary>
	/// After two frames, if the transform scale has fallen to zero on either axis, it is reset to
	/// one. The widget is then turned off for two more frames and back on.
	/// </summary>
	IEnumerator ReinitAvatarTexture() {
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (avatar.transform.localScale.x == 0 || avatar.transform.localScale.y == 0) { 
			avatar.transform.localScale = Vector3.one;
			avatar.enabled = false;
			
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			avatar.enabled = true;
		}
	}
	
	void LivesRefreshed () {
		this.InitMode();
		this.InitLineByMode();
	}
	
	void BoostersRefreshed () {
		this.InitMode();
		this.InitLineByMode();
	}
	
	/// <summary>
	/// OnDisable and OnEnable remove and re-add the same subscription InitMode made:
	/// ServerController for lives rows, GameController for the rest. The singletons are touched
	/// only while isAlive is true.
	/// </summary>
	void OnDisable() { 
		if (gift != null && gift.name == "lives" && giftCallback != null && ServerController.isAlive)  {
			ServerController.Instance.OnLivesRefresh -= giftCallback;
		} else if (giftCallback != null && GameController.isAlive) {
			GameController.Instance.OnBoostersInited -= giftCallback;
		}
	}

    void OnEnable() {
        if (gift != null && gift.name == "lives" && giftCallback != null && ServerController.isAlive) {
            ServerController.Instance.OnLivesRefresh += giftCallback;
        } else if (giftCallback != null && GameController.isAlive) {
            GameController.Instance.OnBoostersInited += giftCallback;
        }
    }
	
	void Start() {
		NGUITools.SetActive(loading, false);
	}
	
	void Update () {
        
		if (mode == "timer" && Time.time - lastTimerUpdate >= 0.2f) {
			
			lastTimerUpdate = Time.time;
			
			// Seconds left are the stored end time minus now. At zero or below the postfix is
			// cleared and both init steps re-run, which takes the row out of "timer".
			int secondsLeft = GiftsController.Instance.giftsTimer[this.gift.name] - GameController.Instance.GetTime();
			
			 if (secondsLeft <= 0) {
			 	buttonTitle.postFixValue = String.Empty;
			 	this.InitMode();
		        this.InitLineByMode();
			 	return;
			 }
			
			// Splits the seconds into hours, minutes and seconds. For example, 3725 gives 62
			// minutes and 1 hour, then 5 seconds and 2 minutes, shown as "1:02:05". Hours are not
			// zero-padded.
			int min = secondsLeft / 60;
            int hours = min / 60;
            int sec = secondsLeft - (min * 60);
            min = min - (hours * 60);
			
			string minStr = min.ToString();
			if (minStr.Length == 1) {
				minStr = "0" + minStr;
			}
			
			string secStr = sec.ToString();
			if (secStr.Length == 1) {
				secStr = "0" + secStr;
			}
			
			buttonTitle.value = String.Empty;
			buttonTitle.key = String.Empty;
			buttonTitle.value = hours.ToString() + ":" + minStr + ":" + secStr;
			buttonTitle.Localize();
			
		}
		
		// While a lives row is in "get", reaching max lives moves it to "full" through the same
		// path as the lives refresh event.
		if (mode == "get" && gift.name == "lives" && UserController.Instance.lives >= UserController.Instance.maxLives) {
			this.LivesRefreshed();
		}
		
	}
	
}
