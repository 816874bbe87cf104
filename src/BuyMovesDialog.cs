/*
 * Runs the out-of-moves dialog, which offers extra moves either as a free gift or for coins.
 * InitDialog picks the gift or coin look from the "addmoves" booster count and the level's
 * addMovesGiftUsed flag, and PurchaseMoves makes the same check again when the player confirms.
 * The gift path grants moves at once. The coin path charges coins locally, subscribes
 * BuyMovesSuccess to the server's OnBusterBought event and waits for it. The callback field holds
 * that subscription so that BuyMovesSuccess or ResetDialog can remove it.
 */
using UnityEngine;

public class BuyMovesDialog : DialogsParent
{
	public BoxCollider movesButtonCollider;
	public GameObject movesButtonTitle;
	public UILabel price;
	public UISprite cashIcon;
	public GameObject movesIcon;
	public UISprite loadingIcon;
	public UILocalize purchaseTitle;
	public UILocalize description;
	
	/// <summary>
	/// Non-null only while a coin purchase waits for the server; it is the delegate to unsubscribe
	/// later.
	/// </summary>
	private EventHandler callback;
	
	//HARDCODED
   	private string boosterName = "extra_moves";
		
	public override void InitDialog()
	{
		base.InitDialog();
		
		if (loadingIcon != null)
		{
			loadingIcon.enabled = false;
		}
		
		NGUITools.SetActive(price.gameObject, true);
		
		price.text = GameController.Instance.boosters[boosterName].coinsPrice.ToString();
		
		// A gift is offered only while the player owns at least one "addmoves" booster and has not
		// used the gift this level. The price label is hidden because the gift costs nothing.
		if( GameController.Instance.boosters["addmoves"].userCount > 0 && !GameLevelController.Instance.addMovesGiftUsed ) {
			cashIcon.spriteName = "gift_icon";
			cashIcon.MakePixelPerfect();
			NGUITools.SetActive(price.gameObject, false);
			purchaseTitle.key = "use";
			purchaseTitle.Localize();
		}
		else
		{
			cashIcon.spriteName = "coin_price_icon";
			cashIcon.MakePixelPerfect();
			NGUITools.SetActive(price.gameObject, true);
			purchaseTitle.key = "button_buy";
			purchaseTitle.Localize();
		}
		
		description.values = new string[]{Config.extra_moves.ToString()};
		description.Localize();
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_no_moves);
	}
	
	public override void DialogOpened()
	{
		base.DialogOpened();
		// Clicks and the buy button are enabled only once the open has finished, so DoAction
		// ignores clicks made during the opening.
		dialogClickAllowed = true;
		movesButtonCollider.enabled = true;
	}
	
	public override void DoAction(string actionType = "")
	{
		if (!dialogClickAllowed) {
			Debug.Log("[Dialog] click NOT allowed");
			return;
		}
		
		
		if( actionType == "purchase" ) 
		{
			// Blocks repeat clicks while a purchase is under way. Only the not-enough-coins branch
			// of PurchaseMoves turns clicks back on.
			dialogClickAllowed = false;
			PurchaseMoves();
		} 
		else if( actionType == "finish" ) 
		{
			DialogsController.Instance.CloseImmediately(gameObject);
			
			GameLevelController.Instance.DoLevelFinish();
		}
		else
		{
			Debug.LogWarning("[BuyMovesDialog] [DoAction] actionType NOT allowed. actionType = " + actionType);
		}
	}
	
	
	
	private void PurchaseMoves()
	{
		// Repeats the InitDialog check because the gift state may have changed while the dialog
		// was open.
		if( GameController.Instance.boosters["addmoves"].userCount > 0 && !GameLevelController.Instance.addMovesGiftUsed) 
		{
			GameLevelController.Instance.addMovesGiftUsed = true;
			
			ServerController.Instance.UseBooster("moves");
			
			// The gift path needs no server round trip, so the local count is lowered and success
			// runs at once with callback still null.
			GameController.Instance.boosters["addmoves"].userCount -- ;
			BuyMovesSuccess();
			
			StatsController.Instance.log_ondemand_booster( GameLevelController.Instance.levelId, 0, GameController.Instance.boosters["extra_moves"] );
			
			GameLevelController.Instance.isBuyer = true;
		}
		else
		{
			if(GameController.Instance.boosters[boosterName].coinsPrice <= UserController.Instance.Coins) {
				// Coins are deducted locally before the server confirms. The moves are granted
				// only when OnBusterBought fires BuyMovesSuccess.
				UserController.Instance.Coins -= GameController.Instance.boosters[boosterName].coinsPrice;
				
				callback = BuyMovesSuccess;
				
				ServerController.Instance.OnBusterBought += callback;
				ServerController.Instance.BuyBooster(boosterName);
				StartCoroutine(ShowLoadingIcon());
				if(movesButtonCollider != null) {
					movesButtonCollider.enabled = false;
				}	
				
				StatsController.Instance.log_ondemand_booster( GameLevelController.Instance.levelId, GameController.Instance.boosters["extra_moves"].coinsPrice, GameController.Instance.boosters["extra_moves"] );
			
				GameLevelController.Instance.isBuyer = true;
			} else {	
				// Show Need More Coins Dialog
				dialogClickAllowed = true;
				BuyCoinsDialog buyCoinsDialog = DialogsController.Instance.GetBuyExtraDialog();
				
				DialogsController.Instance.Show(buyCoinsDialog.gameObject, true, true);
			}
		}
	}
	
	public void BuyMovesSuccess()
	{
		GameLevelController.Instance.touchAllowed = true;
		
		// Adds one more than Config.extra_moves and then calls MinusMove. For example, with
		// extra_moves 5, movesLeft rises by 6 before MinusMove runs.
		GameLevelController.Instance.movesLeft += (Config.extra_moves + 1);
		GameLevelController.Instance.movesCounter.MinusMove();
		
		// Unsubscribing here keeps a later OnBusterBought event from adding moves a second time to
		// a dialog that is already closed.
		if(callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
		
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_add_moves);
		
		DialogsController.Instance.CloseImmediately(gameObject);
	}
	
	
	/// <summary>
	/// After 2 seconds without a server reply, the button contents are swapped for a spinner. After
	/// 20 more seconds, 22 in all, the button is restored and a timeout message is shown. The
	/// activeInHierarchy checks stop the coroutine from touching the dialog once it has closed.
	/// </summary>
	private System.Collections.IEnumerator ShowLoadingIcon()
	{
		yield return new WaitForSeconds(2f);
		
		if(gameObject.activeInHierarchy) {
			NGUITools.SetActive(movesButtonTitle, false);
			NGUITools.SetActive(price.gameObject, false);
			NGUITools.SetActive(cashIcon.gameObject, false);
			NGUITools.SetActive(movesIcon, false);
			
			loadingIcon.enabled = true;
			
			yield return new WaitForSeconds(20f);
			
			if(gameObject.activeInHierarchy) {
				NGUITools.SetActive(movesButtonTitle, true);
				NGUITools.SetActive(price.gameObject, true);
				NGUITools.SetActive(cashIcon.gameObject, true);
				NGUITools.SetActive(movesIcon, true);
				
				loadingIcon.enabled = false;
				movesButtonCollider.enabled = true;
				
				// The timeout message is skipped when a connection problem dialog is already
				// showing, so the player does not get two error popups.
				if(!DialogsController.Instance.IsDialogOpened("ConnectionProblemDialog(Clone)") ) {
					Debug.LogError("[BuyBoosterDialog] [ShowLoadingIcon] buy booster timeout...");
					
					SimpleMessageDialog simpleMessageDialog = DialogsController.Instance.GetSimpleMessageDialog();
					
					simpleMessageDialog.title = "connection_error_title";
					simpleMessageDialog.message = "message_from_store";
					simpleMessageDialog.messageDetails = "Time-out!";
					DialogsController.Instance.Show(simpleMessageDialog.gameObject, true, true);
				}
			}
		}
	}
	
	// Use this for destroy Dialog Immediately
	protected override void ResetDialog()
	{
		// Removes any pending purchase subscription when the dialog is torn down, so the event
		// cannot call back into a destroyed dialog.
		if(callback != null) {
			ServerController.Instance.OnBusterBought -= callback;
			callback = null;
		}
	}
}
