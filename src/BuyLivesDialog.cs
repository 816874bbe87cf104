/*
 * Lists life packages from GameController.extraLives and starts a store purchase for the chosen
 * one. While unlimited lives time remains, every package box is hidden and an "unlimited"
 * description is shown instead. Closing outside the level scene without choosing a package loads
 * the PromoNoLives scene; isBuyer tells ResetDialog whether a package was chosen.
 */
using UnityEngine;

public class BuyLivesDialog : DialogsParent {
	public UILocalize title;
	public UILocalize description;
	public LivesExtraBoxManager[] extraBoxes;
	private int buyId;
	private EventHandler OnPurchaseSuccessful;
	private bool descriptionSizeFixed = false;
	private bool isBuyer = false;
	
	
	public override void InitDialog() {
		base.InitDialog();
		InitLives();
		title.Localize();
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
	}
	
	protected override void ResetDialog() {
		if(GameController.Instance.sceneName == "level") {
			if(DialogsController.Instance.OpenedDialogs > 0) {
			}
		}else {
			// Reached only when no package was chosen since the last reset; isBuyer is cleared
			// below for the next opening.
			if(!isBuyer) {
				Application.LoadLevel("PromoNoLives");
			}
		}
		isBuyer = false;
	}

	
	private void InitLives() {
		int extrasCount = 0;
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraLives) {
			extrasCount++;
			// Life package id 11 maps to box 0, id 12 to box 1, and so on.
			int index = extra.Value.id - 11;
			NGUITools.SetActive(extraBoxes[index].gameObject, true);
		}
		// Boxes were all activated above; this pass hides them under unlimited lives or binds each
		// to its package.
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraLives) {
			int index = extra.Value.id - 11;
			if(UserController.Instance.unlimTimeLeft > 0) {
				NGUITools.SetActive(extraBoxes[index].gameObject, false);
			}else {
				extraBoxes[index].type = "lives";
				extraBoxes[index].Extra = extra.Value;
				extraBoxes[index].dialog =  this;
				// Box 0 at full lives disables box 3, and box 1 disables box 2 once maxLives is 8
				// or more.
				if(index == 0 && UserController.Instance.maxLives == UserController.Instance.lives) {
					extraBoxes[3 - index].Disable();
				}
				if(index == 1 && UserController.Instance.maxLives >= 8) {
					extraBoxes[3 - index].Disable();
				}
			}
		}
		if(UserController.Instance.unlimTimeLeft > 0) {
			description.key = "lives_unlimited";
			NGUITools.SetActive(description.gameObject, true);
			// Scaled only once per dialog instance so reopening does not compound it, e.g.
			// dialogsMulty 1.5 turns width 200 into 300 just the first time.
			if(!descriptionSizeFixed) {
				descriptionSizeFixed = true;
				UILabel label = description.gameObject.GetComponent<UILabel>();
				label.width = Mathf.RoundToInt(label.width * GameController.Instance.dialogsMulty);
				label.height = Mathf.RoundToInt(label.height * GameController.Instance.dialogsMulty);
				// The font size is halved on the "iPhone@2x" atlas device.
				if(retinaProAtlasController.currentDeviceName == "iPhone@2x") {
					label.fontSize = Mathf.RoundToInt(label.fontSize * 0.5f);
				}
			}
		}else {
			NGUITools.SetActive(description.gameObject, false);
		}
	}
	
	
	
	public void BuyId(int id) {
		UDebug.Log("id = " + id);
		
		// Set before closing so ResetDialog does not load PromoNoLives for this close.
		isBuyer = true;
		
		buyId = id;
		
		string sku = GetProductSKU();
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + sku);
		StoreController.Instance.PurchaseProduct(sku, 1);
		
		DialogsController.Instance.CloseImmediately(gameObject);
		DialogsController.Instance.ShowLoader(string.Empty);
	}
	
	
	private void SuccessPurchaseCallback() {
		ServerController.Instance.BuyExtraLives(buyId);
		DialogsController.Instance.Close(gameObject, true);
	}
	
	
	private string GetProductSKU() {
		return GameController.Instance.extraLives["lives" + buyId.ToString()].IdForStore;
	}
}
