/*
 * Drives one in-game booster button. Init waits for a level id, dims the icon when the level is
 * below the booster's unlock level, and shows the stocked count. A short click that passes
 * OnClick's gates either spends stock, buys with coins through the server, or opens
 * BuyBoosterDialog; the first two reach DoAction through UseBooster, which switches
 * JewelsController into that booster's mode. Holding past touchTime shows a hover tooltip from
 * Update instead, and clickAllowed, restored by delayed AllowClick invokes, debounces clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoosterIngameIconManager : MonoBehaviour
{
	public UISprite sprite;

	public UISprite spriteAnimBack;

	public UISprite background;

	public CountInformerManager infoManager;

	public Boosters boosterName;

	public TooltipManager tooltip;

	public TooltipManager tooltipHover;

	[HideInInspector]
	public bool avaiable;

	[HideInInspector]
	public float corrector;

	private float touchTime = 0.4f;

	/// <summary>
	/// Time the current press began, or 0 when none is held; Update checks for the hover tooltip
	/// only while it is nonzero.
	/// </summary>
	private float touchStarted;

	private bool specialTooltipShowed;

	private bool longTouch;

	/// <summary>
	/// Stock count read in Init; OnClick spends from stock only while the live count still equals
	/// it.
	/// </summary>
	private int startUserCount;

	/// <summary>
	/// Handler subscribed to OnBusterBought during a purchase, kept so BuySuccess can unsubscribe
	/// it.
	/// </summary>
	private EventHandler callback;

	/// <summary>
	/// False until Init's delayed AllowClick, and cleared again by each accepted click.
	/// </summary>
	private bool clickAllowed;

	private void Start()
	{
		base.StartCoroutine(this.Init());
	}

	private IEnumerator Init()
	{
		// Waits frame by frame until levelId is nonzero, since the unlock check compares against
		// it.
		do
		{
			yield return new WaitForEndOfFrame();
		}
		while (GameLevelController.Instance.levelId == 0);
		// Without an entry for this booster the coroutine ends before the AllowClick invoke, so
		// clickAllowed stays false.
		if (GameController.Instance.boosters == null || !GameController.Instance.boosters.ContainsKey(this.boosterName.ToString()))
		{
			Debug.LogError("[BoosterIngameIconManager] [Init] Error! GameController.Instance.boosters is NOT INITED");
			yield break;
		}
		this.background.spriteName = "ingame_booster_background";
		this.sprite.spriteName = "ingame_" + this.boosterName.ToString();
		if (GameLevelController.Instance.levelId < GameController.Instance.boosters[this.boosterName.ToString()].level)
		{
			this.background.alpha = 0.5f;
			this.sprite.alpha = 0.5f;
			this.sprite.MakePixelPerfect();
			this.avaiable = false;
		}
		else
		{
			this.background.alpha = 1f;
			this.sprite.alpha = 1f;
			this.background.spriteName = "ingame_booster_background";
			this.sprite.spriteName = "ingame_" + this.boosterName.ToString();
			this.sprite.MakePixelPerfect();
			this.avaiable = true;
		}
		this.startUserCount = GameController.Instance.boosters[this.boosterName.ToString()].userCount;
		// A zero stock leaves infoManager's count as it was.
		if (this.startUserCount > 0)
		{
			this.infoManager.Count = this.startUserCount;
		}
		this.spriteAnimBack.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
		if (this.corrector != 0f && this.corrector != 1f)
		{
			this.sprite.width = Mathf.RoundToInt(this.sprite.width * this.corrector);
			this.sprite.height = Mathf.RoundToInt(this.sprite.height * this.corrector);
			this.spriteAnimBack.width = Mathf.RoundToInt(this.spriteAnimBack.width * this.corrector);
			this.spriteAnimBack.height = Mathf.RoundToInt(this.spriteAnimBack.height * this.corrector);
		}
		// Clicks are ignored for two seconds after setup.
		base.Invoke("AllowClick", 2f);
		yield break;
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			this.touchStarted = Time.time;
		}
		else
		{
			// The release decides whether the press was long; OnClick returns early when longTouch
			// is set.
			if (Time.time - this.touchStarted > this.touchTime)
			{
				this.longTouch = true;
			}
			else
			{
				this.longTouch = false;
			}
			// Clearing touchStarted stops Update from showing the hover tooltip; both tooltips
			// close on release.
			this.touchStarted = 0f;
			this.specialTooltipShowed = false;
			this.tooltipHover.Hide();
			NGUITools.SetActive(this.tooltipHover.gameObject, false);
			this.tooltip.Hide();
			NGUITools.SetActive(this.tooltip.gameObject, false);
		}
	}

	private void OnClick()
	{
		if (!this.clickAllowed)
		{
			return;
		}
		// Sound and the activity ping happen before the gates, even for clicks that are then
		// ignored.
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		if (DialogsController.Instance.OpenedDialogs > 0)
		{
			return;
		}
		if (this.longTouch)
		{
			return;
		}
		if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode || JewelsController.Instance.boosterSwapMode)
		{
			return;
		}
		// Locked boosters only show a tooltip naming the unlock level, 30 scaled units above the
		// icon.
		if (!this.avaiable)
		{
			if (GameLevelController.Instance.levelId < GameController.Instance.boosters[this.boosterName.ToString()].level)
			{
				string[] paramsAll = new string[]
				{
					GameController.Instance.boosters[this.boosterName.ToString()].level.ToString()
				};
				this.tooltip.SetText("unlock_at_level_x", paramsAll, string.Empty, string.Empty);
				this.tooltip.Show(base.transform.localPosition + new Vector3(0f, 30f, 0f) * GameController.Instance.dialogsMulty, "top", 2.5f);
			}
		}
		else if (GameLevelController.Instance.inited)
		{
			// UseBooster and the dialog branch restore clickAllowed after a delay.
			this.clickAllowed = false;
			// E.g. startUserCount 3 with live count 3 spends stock; afterwards the live count is
			// 2, so later clicks take the purchase or dialog branch.
			if (GameController.Instance.boosters[this.boosterName.ToString()].userCount > 0 && this.startUserCount == GameController.Instance.boosters[this.boosterName.ToString()].userCount)
			{
				this.UseBooster(true);
			}
			else if (GameController.Instance.boosters[this.boosterName.ToString()].coinsPrice <= UserController.Instance.Coins && PlayerPrefs.HasKey("IngameBoosterUsed" + this.boosterName) && PlayerPrefs.GetInt("IngameBoosterUsed" + this.boosterName) == 1)
			{
				this.BuyBooster();
			}
			else
			{
				BuyBoosterDialog buyBoosterDialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
				buyBoosterDialog.boosterName = this.boosterName;
				buyBoosterDialog.boosterIconManager = this;
				DialogsController.Instance.Show(buyBoosterDialog.gameObject, false, true);
				PlayerPrefs.SetInt("IngameBoosterUsed" + this.boosterName.ToString(), 1);
				base.Invoke("AllowClick", 2f);
			}
		}
	}

	private void AllowClick()
	{
		this.clickAllowed = true;
	}

	private void UseBooster(bool removeFromGifts = true)
	{
		string serverName = this.boosterName.ToString();
		// The server name for breakice is "destroy"; the local boosters dictionary keeps the enum
		// name.
		if (serverName == "breakice")
		{
			serverName = "destroy";
		}
		// True spends stock and logs a price of 0; false logs the coin price after a purchase.
		if (removeFromGifts)
		{
			ServerController.Instance.UseBooster(serverName);
			GameController.Instance.boosters[this.boosterName.ToString()].userCount--;
			this.infoManager.Count = GameController.Instance.boosters[this.boosterName.ToString()].userCount;
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, 0, GameController.Instance.boosters[this.boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		}
		else
		{
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, GameController.Instance.boosters[this.boosterName.ToString()].coinsPrice, GameController.Instance.boosters[this.boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		}
		this.DoAction();
		// The counter hides and clicks re-enable one second after activation.
		base.Invoke("HideCounter", 1f);
		base.Invoke("AllowClick", 1f);
	}

	private void BuyBooster()
	{
		// Coins are deducted locally before the server request; the booster activates only when
		// OnBusterBought calls BuySuccess.
		UserController.Instance.Coins -= GameController.Instance.boosters[this.boosterName.ToString()].coinsPrice;
		this.callback = new EventHandler(this.BuySuccess);
		ServerController.Instance.OnBusterBought += this.callback;
		ServerController.Instance.BuyBooster(this.boosterName.ToString());
	}

	public void BuySuccess()
	{
		// When no BuyBooster subscription is pending, callback is null and only the activation
		// runs.
		if (this.callback != null)
		{
			ServerController.Instance.OnBusterBought -= this.callback;
			this.callback = null;
		}
		this.UseBooster(false);
	}

	private void HideCounter()
	{
		NGUITools.SetActive(this.infoManager.gameObject, false);
	}

	public void DoAction()
	{
		// Only one booster mode at a time.
		if (JewelsController.Instance.boosterBombMode || JewelsController.Instance.boosterStealMode || JewelsController.Instance.boosterBreakMode || JewelsController.Instance.boosterUnlockMode || JewelsController.Instance.boosterSwapMode)
		{
			Debug.Log("Some booster is already in use");
			return;
		}
		// Each case sets one JewelsController mode flag, refreshes onDemandBoosters, then masks
		// the field; steal passes JewelTypes.amulet, the others JewelTypes.standart.
		switch (this.boosterName.ToString())
		{
		case "bomb":
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
			JewelsController.Instance.boosterBombMode = true;
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.bomb);
			break;
		case "steal":
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
			JewelsController.Instance.boosterStealMode = true;
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			JewelsController.Instance.MaskTheGameField(JewelTypes.amulet, Boosters.steal);
			break;
		case "breakice":
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
			JewelsController.Instance.boosterBreakMode = true;
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.breakice);
			break;
		case "unlock":
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
			JewelsController.Instance.boosterUnlockMode = true;
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.unlock);
			break;
		case "swap":
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
			JewelsController.Instance.boosterSwapMode = true;
			GameLevelController.Instance.onDemandBoosters.UpdateBoostersStates();
			JewelsController.Instance.MaskTheGameField(JewelTypes.standart, Boosters.swap);
			break;
		default:
			Debug.LogError("Booster action not found. Name = " + this.boosterName.ToString());
			break;
		}
	}

	public void SetDisabledMode()
	{
		this.sprite.color = Color.gray;
		this.sprite.alpha = 0.5f;
		this.spriteAnimBack.enabled = false;
	}

	public void SetNormalMode()
	{
		if (!this.avaiable)
		{
			this.SetDisabledMode();
		}
		else
		{
			this.sprite.alpha = 1f;
			this.sprite.color = Color.white;
			this.spriteAnimBack.enabled = false;
		}
	}

	/// <summary>
	/// Highlighted look with spriteAnimBack visible; unavailable boosters keep the disabled look.
	/// </summary>
	public void SetActiveMode()
	{
		if (!this.avaiable)
		{
			this.SetDisabledMode();
		}
		else
		{
			this.sprite.color = Color.white;
			this.sprite.alpha = 0.9f;
			this.spriteAnimBack.enabled = true;
		}
	}

	private void Update()
	{
		// Fires once per held press after touchTime; specialTooltipShowed blocks repeats until
		// release.
		if (this.touchStarted > 0f && !this.specialTooltipShowed && Time.time - this.touchStarted > this.touchTime)
		{
			this.specialTooltipShowed = true;
			this.tooltipHover.boosterName = this.boosterName;
			this.tooltipHover.Init();
			Vector3 offset = Vector3.zero;
			// Bomb and steal tooltips shift left by 90 and 25 scaled units; other boosters stay
			// unshifted.
			if (this.boosterName == Boosters.bomb)
			{
				offset.x = -90f * GameController.Instance.dialogsMulty;
			}
			if (this.boosterName == Boosters.steal)
			{
				offset.x = -25f * GameController.Instance.dialogsMulty;
			}
			this.tooltipHover.Show(base.transform.localPosition + offset + new Vector3(0f, 30f, 0f) * GameController.Instance.dialogsMulty, "top", 2.5f);
			this.tooltip.Hide();
			NGUITools.SetActive(this.tooltip.gameObject, false);
		}
	}
}
