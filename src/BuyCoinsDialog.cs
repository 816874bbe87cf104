/*
 * Fills the coin package boxes from GameController.extraCoins and, when one is chosen, starts a
 * store purchase for its SKU. It then closes at once and shows the loader while the store handles
 * the purchase.
 */
using UnityEngine;

public class BuyCoinsDialog : DialogsParent {
	public UILocalize title;
	public UILocalize description;
	public CoinsExtraBoxManager[] extraBoxes;
	private int buyId;
	private EventHandler OnPurchaseSuccessful;
	
	
	public override void InitDialog() {
		base.InitDialog();
		InitCoins();
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
	}
	
	protected override void ResetDialog() {
		if(GameController.Instance.sceneName == "level") {
			if(DialogsController.Instance.OpenedDialogs > 0) {
			}
		}
	}

	
	private void InitCoins() {
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraCoins) {
			// Package ids 2 to 14 map to boxes 0 to 12, e.g. id 5 fills box 3; other ids get no
			// box.
			if(extra.Value.id >= 2 && extra.Value.id <= 14) {
				extraBoxes[extra.Value.id - 2].type = "coins";
				extraBoxes[extra.Value.id - 2].Extra = extra.Value;
				extraBoxes[extra.Value.id - 2].dialog =  this;
			}
		}
	}
	
	
	public void BuyId(int id) {
		if (!dialogClickAllowed)
						return;

		// buyId must be set before GetProductSKU, which builds the key "coins" plus this id.
		buyId = id;

		if(GameController.Instance.sceneName == "level") {
		}
		
		string sku = GetProductSKU();
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + sku);
		StoreController.Instance.PurchaseProduct(sku, 1);

		DialogsController.Instance.CloseImmediately(gameObject);
		DialogsController.Instance.ShowLoader(string.Empty);

		if(GameController.Instance.gameLevelController!=null)
				{
				// The flag is stored only when a level controller exists, i.e. the purchase began
				// during a level.
				PlayerPrefs.SetInt("afterPurchaseFlag", 1);
				}
		
	}
	
	
	private void SuccessPurchaseCallback() {
		ServerController.Instance.AddCoins(15);
		DialogsController.Instance.Close(gameObject, true);
	}
	
	
	private string GetProductSKU() {
		return GameController.Instance.extraCoins["coins" + buyId.ToString()].IdForStore;
	}
}
