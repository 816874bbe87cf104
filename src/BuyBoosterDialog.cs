/*
 * Shows one booster's icon, coin price and localized description, and buys it for coins during a
 * level. The caller sets boosterName, and optionally boosterIconManager, before InitDialog reads
 * them. A "purchase" action with enough coins deducts the price locally, subscribes BuySuccess to
 * the server's booster-bought event and asks the server to buy. BuySuccess then unsubscribes,
 * applies the booster, logs it and closes. ResetDialog removes a subscription still pending when
 * the dialog closes.
 */
using UnityEngine;

public class BuyBoosterDialog : DialogsParent {
	public UISprite boosterSprite;
	public UILabel priceText;
	public UILocalize boosterDescription;
	public BoxCollider buyButtonCollider;
	public CoinsButtonManager coinsButton;
	[HideInInspector]
	public Boosters boosterName;
	[HideInInspector]
	public BoosterIngameIconManager boosterIconManager; 
	private EventHandler callback;


	public override void InitDialog() {
		base.InitDialog();
		// The sprite name is "ingame_" plus the enum name; extra moves replaces it with its own
		// gift icon.
		boosterSprite.spriteName = "ingame_" + boosterName.ToString();
		if(boosterName == Boosters.extra_moves_ingame) {
			boosterSprite.spriteName = "gift_addmoves_icon";
		}
		// MakePixelPerfect resets the sprite to native size, so the 1.2 scaling below starts from
		// that size each time, e.g. 50x40 becomes 60x48.
		boosterSprite.MakePixelPerfect();
		priceText.text = GameController.Instance.boosters[boosterName.ToString()].coinsPrice.ToString();
		boosterSprite.width = Mathf.RoundToInt(boosterSprite.width * 1.2f);
		boosterSprite.height = Mathf.RoundToInt(boosterSprite.height * 1.2f);
		string descriptionName = boosterName.ToString();
		// "breakice" reuses the "destroy" description text; extra moves then overrides the key
		// with the out-of-moves alert body.
		if(descriptionName =="breakice")
		{
						descriptionName = "destroy";
				}
				boosterDescription.key = descriptionName + "_description";
				if (boosterName == Boosters.extra_moves_ingame)
		{
			boosterDescription.key = "alert_movesout_body";
		}
		boosterDescription.Localize();
		coinsButton.Counter = UserController.Instance.Coins;
	}

	public override void DialogOpened() {
		base.DialogOpened();
		// Re-enabled on open because PurchaseBooster disables the button while a purchase waits on
		// the server.
		buyButtonCollider.enabled = true;
	}

	public override void DoAction(string actionType = "") {
		if(!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		if(actionType == "purchase") {
			PurchaseBooster();
		}else if(actionType == "cancel") {
			ResumeLevel();
		}else {
			Debug.LogWarning("[BuyBoosterDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
	}
	
	private void ResumeLevel() {
		DialogsController.Instance.Close(gameObject, true);
	}

	private void PurchaseBooster() {
		// Coins are taken before the server answers, and the button is disabled so a second click
		// cannot deduct again.
		if(GameController.Instance.boosters[boosterName.ToString()].coinsPrice <= UserController.Instance.Coins) {
			UserController.Instance.Coins -= GameController.Instance.boosters[boosterName.ToString()].coinsPrice;
			// The handler is kept in a field so BuySuccess or ResetDialog can remove exactly this
			// subscription.
			callback = new EventHandler(BuySuccess);
			ServerController.Instance.OnBusterBought += callback;
			ServerController.Instance.BuyBooster(boosterName.ToString());
			buyButtonCollider.enabled = false;
		}else {
			// Too few coins opens NeedCoinsDialog instead; nothing is deducted.
			NeedCoinsDialog dialog = DialogsController.Instance.GetDialog("NeedCoinsDialog") as NeedCoinsDialog;
			DialogsController.Instance.Show(dialog.gameObject, true, true);
		}
	}

	public void BuySuccess() {
		if(callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		// An icon manager means the booster was picked from the in-game icon, so that manager
		// applies it; otherwise only extra moves is applied here.
		if(boosterIconManager != null) {
			boosterIconManager.DoAction();
			StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, GameController.Instance.boosters[boosterName.ToString()].coinsPrice, GameController.Instance.boosters[boosterName.ToString()]);
			GameLevelController.Instance.isBuyer = true;
		}else {
			if(boosterName == Boosters.extra_moves_ingame) {
				// With Config.extra_moves of 5, movesLeft rises by 6 before MinusMove runs on the
				// moves counter.
				GameLevelController.Instance.movesLeft += Config.extra_moves + 1;
				GameLevelController.Instance.movesCounter.MinusMove();
				StatsController.Instance.log_ondemand_booster(GameLevelController.Instance.levelId, GameController.Instance.boosters[boosterName.ToString()].coinsPrice, GameController.Instance.boosters[boosterName.ToString()]);
				GameLevelController.Instance.isBuyer = true;
			}
		}
		DialogsController.Instance.Close(gameObject, true);	
	}
	
	/// <summary>
	/// Drops the server subscription if the dialog closes before the purchase is confirmed.
	/// </summary>
	protected override void ResetDialog() {
		if(callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
	}
}
