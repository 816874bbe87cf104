/*
 * Fills a purchase dialog's boxes with Extra packs from GameController's extraCoins, extraCash or
 * extraLives table, as buyType selects. Buy finds the checked checkbox and stores that box's Extra
 * id in buyId. It then builds the store SKU from buyType and buyId, starts the store purchase,
 * closes the dialog and shows a loader. SuccessPurchaseCallback sends the same buyId to the
 * matching ServerController method. InitDialog has to fill the boxes before Buy runs, because Buy
 * reads the id from the selected box's Extra.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One dialog serves coins, cash and lives, chosen by buyType, which must be set before InitDialog.
/// </summary>
public class BuyExtraDialog : DialogsParent {
	public UILocalize title;
	public UILocalize description;
	public BuyExtraButtonManager button;
	public string buyType;
	public UIToggle[] checkBoxes;
	public ExtraBoxManager[] extraBoxes;
	private int buyId;
	private EventHandler OnPurchaseSuccessful;
	
	
	public override void InitDialog() {
		base.InitDialog();
		// All checkboxes are cleared first so that only the default set by the init methods stays
		// checked. InitCoins and InitLives then check box 0, while InitCash leaves every box
		// unchecked.
		ResetCheckboxes();
		if(buyType == "coins") {
			InitCoins();
		}
		if(buyType == "cash") {
			InitCash();
		}
		if(buyType == "lives") {
			InitLives();
		}
		title.Localize();
	}
	
	public override void DialogOpened() {
		base.DialogOpened();
		if(GameController.Instance.sceneName == "level") {
			StartCoroutine(PauseInMoment());
		}
	}
	
	private IEnumerator PauseInMoment(bool status = true) {
		yield return new WaitForEndOfFrame();
	}
	
	protected override void ResetDialog() {
		if(GameController.Instance.sceneName == "level") {
			if(DialogsController.Instance.OpenedDialogs > 0) {
			}
		}
	}
	
	public void ResetCheckboxes() {
		for(int i = 0; i < checkBoxes.Length; i++) {
			checkBoxes[i].value = false;
		}
	}
	
	private void InitCoins() {
		title.key = "Dialogs.BuyExtra.TitleCoins";
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraCoins) {
			// Coin ids 1 to 14 map to box indices 0 to 13, so id 3 goes to box 2. Packs with ids
			// outside that range are skipped, and extraBoxes must be long enough for the highest
			// id present.
			if(extra.Value.id >= 1 && extra.Value.id <= 14) {
				extraBoxes[extra.Value.id - 1].type = buyType;
				extraBoxes[extra.Value.id - 1].Extra = extra.Value;
				extraBoxes[extra.Value.id - 1].dialog =  this;
			}
		}
		checkBoxes[0].value = true;
	}
	
	private void InitCash() {
		title.key = "Dialogs.BuyExtra.TitleCash";
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraCash) {
			// Cash ids 7 to 14 map to indices 0 to 7, so id 7 fills box 0 and id 11 fills box 4.
			if(extra.Value.id >= 7 && extra.Value.id <= 14) {
				extraBoxes[extra.Value.id - 7].type = buyType;
				extraBoxes[extra.Value.id - 7].Extra = extra.Value;
				extraBoxes[extra.Value.id - 7].dialog =  this;
			}
		}
		// Box 4 is assigned again after the loop, so the "cash16" pack replaces whatever id 11 put
		// there. The dictionary lookup throws if extraCash has no "cash16" key.
		extraBoxes[4].type = buyType;
		extraBoxes[4].Extra = GameController.Instance.extraCash["cash16"];
		extraBoxes[4].dialog =  this;
	}
	
	private void InitLives() {
		title.key = "Dialogs.BuyExtra.TitleLives";
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraLives) {
			// Lives ids start at 11, so id 11 is index 0. Checkboxes use the same index as boxes.
			int index = extra.Value.id - 11;
			NGUITools.SetActive(extraBoxes[index].gameObject, true);
			NGUITools.SetActive(checkBoxes[index].gameObject, true);
		}
		// Every box is shown first, then hidden again while unlimited lives are active. This way
		// they reappear on a later open after unlimited time ends.
		foreach(System.Collections.Generic.KeyValuePair<string, Extra> extra in GameController.Instance.extraLives) {
			int index = extra.Value.id - 11;
			if(UserController.Instance.unlimTimeLeft > 0) {
				NGUITools.SetActive(extraBoxes[index].gameObject, false);
				NGUITools.SetActive(checkBoxes[index].gameObject, false);
			}else {
				extraBoxes[index].type = "lives";
				extraBoxes[index].Extra = extra.Value;
				extraBoxes[index].dialog =  this;
				// With full lives, box 3 is disabled. With maxLives of 8 or more, box 2 is
				// disabled. Each check runs only when the pack for id 11 or id 12 exists.
				if(index == 0 && UserController.Instance.maxLives == UserController.Instance.lives) {
					NGUITools.SetActive(checkBoxes[3 - index].gameObject, false);
					extraBoxes[3 - index].Disable();
				}
				if(index == 1 && UserController.Instance.maxLives >= 8) {
					NGUITools.SetActive(checkBoxes[3 - index].gameObject, false);
					extraBoxes[3 - index].Disable();
				}
			}
		}
		checkBoxes[0].value = true;
		// While unlimited lives are active, the boxes stay hidden, the description explains why
		// and the buy button is inactive. Otherwise the button is enabled and the description is
		// hidden.
		if(UserController.Instance.unlimTimeLeft > 0) {
			description.key = "Dialogs.BuyExtra.UnlimitedLivesAlready";
			NGUITools.SetActive(description.gameObject, true);
			button.Active = false;
		}else {
			button.Active = true;
			NGUITools.SetActive(description.gameObject, false);
		}
	}
	
	public void Buy() {
		if (!dialogClickAllowed)
						return;
		// selected is 1-based and the last checked box wins. A value of 0 means none is checked.
		int selected = 0;
		for(int i = 0; i < checkBoxes.Length; i++) {
			if(checkBoxes[i].value) {
				selected = i + 1;
			}
		}
		if(selected < 1) {
			Debug.LogError("[BuyExtraDialog] Buy Error. Cannot find selected box.");
			return;
		}
	
		// Converts selected back to a 0-based index. buyId is kept in a field because
		// GetProductSKU and SuccessPurchaseCallback read it instead of taking it as a parameter.
		buyId = extraBoxes[selected - 1].Extra.id;
		
		if(GameController.Instance.sceneName == "level") {
		}

		// The table key is buyType plus the id. For example, buyType "cash" with buyId 9 looks up
		// "cash9" in extraCash.
		string sku = GetProductSKU();
		Debug.Log("[BuyExtraDialog] [Buy] sku = " + sku);
		StoreController.Instance.PurchaseProduct(sku, 1);
		
		// The dialog closes immediately and a loader is shown while the store purchase is in
		// progress.
		DialogsController.Instance.CloseImmediately(gameObject);
		DialogsController.Instance.ShowLoader(string.Empty);
	}
	
	
	private void SuccessPurchaseCallback() {
		if(buyType == "coins") {
			ServerController.Instance.BuyExtraCoins(buyId);
		}
		if(buyType == "cash") {
			ServerController.Instance.BuyExtraCash(buyId);
		}
		if(buyType == "lives") {
			ServerController.Instance.BuyExtraLives(buyId);
		}
		if(GameController.Instance.sceneName == "level") {
		}
		DialogsController.Instance.Close(gameObject, true);
	}
	
	
	private string GetProductSKU() {
		if(buyType == "coins") {
			return GameController.Instance.extraCoins["coins" + buyId.ToString()].IdForStore;
		}
		if(buyType == "cash") {
			return GameController.Instance.extraCash["cash" + buyId.ToString()].IdForStore;
		}
		if(buyType == "lives") {
			return GameController.Instance.extraLives["lives" + buyId.ToString()].IdForStore;
		}
		return string.Empty;
	}
}
