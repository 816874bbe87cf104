/*
 * Shows the coin total less the cost of selected boosters, and turns a short tap into opening the
 * buy-extra dialog while a hold past touchTime shows a coin tooltip. Start registers the button
 * with GameController and after 0.1 seconds loads the count through Counter; OnPress and Update
 * share touchStarted to time a hold, and OnPress sets longTouch for OnClick to read.
 */
using UnityEngine;
using System.Collections;

public class CoinsButtonManager : MonoBehaviour {
	public 	UILabel label;
	public	TooltipManager tooltip;
	
	private bool inAnimation = false;
	
	/// <summary>
	/// Placeholder until Init assigns the real count; the setter drops values while the object is
	/// inactive, leaving _counter unchanged.
	/// </summary>
	private int _counter     = -9999;
	public 	int Counter {
		get {
			return  _counter;	
		}
		set {
			if (gameObject != null && gameObject.activeInHierarchy) {
				StartCoroutine(UpdateCountTo(value));
			}
		}
	}
	
	private float touchStarted = 0f;
	private float touchTime = 0.4f;
	private bool specialTooltipShowed = false;
	private bool longTouch = false;
	
	void Start() {
		GameController.Instance.coinsButton = this;
		StartCoroutine(Init());
		NGUITools.MakePixelPerfect(label.transform);
	}
	
	private IEnumerator Init() {
		yield return new WaitForSeconds(0.1f);
		Counter = UserController.Instance.Coins;
		transform.localScale = new Vector3(1.2f,1.2f,1f);
	}
	
	/// <summary>
	/// Example: 100 coins with 150 in selected boosters shows -50 in red; -10 coins with no level
	/// dialog open clamps to 0 first, then becomes -150.
	/// </summary>
	private IEnumerator UpdateCountTo(int newValue) {
		UDebug.Log("1 newValue = " + newValue);
		if(newValue < 0 && !DialogsController.Instance.openedDialogs.Contains("LevelDialogPhone(Clone)"))
			newValue = 0;

		UDebug.Log("2 newValue = " + newValue);
		if(GameController.Instance.selectedBoostersCost > 0) {
			newValue -= GameController.Instance.selectedBoostersCost;
		}

		UDebug.Log("3 newValue = " + newValue);
		if(newValue < 0)
			label.color = Color.red;
		else
			label.color = new Color(0.28f, 0.18f, 0.03f);

		while (inAnimation) {
			yield return new WaitForEndOfFrame();	
		}
		inAnimation = true;
		_counter = newValue;
		label.text = _counter.ToString();
		inAnimation = false;
	}
	
	private void OnPress(bool isDown) {
		if(isDown) {
			touchStarted = Time.time;
		} else {
			if((Time.time - touchStarted) > touchTime)
				longTouch = true;
			else
				longTouch = false;
			// Resetting to zero stops Update from timing the hold after release.
			touchStarted = 0f;
		}
	}
	
	private void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		// A hold counts as the tooltip gesture, not a purchase tap.
		if(longTouch) return;
		
		if(tooltip != null) {
			tooltip.Hide();
			NGUITools.SetActive(tooltip.gameObject, false);
		}
		// On the map the dialog opens only when no other dialog is open.
		if (GameController.Instance.sceneName == "map" && DialogsController.Instance.OpenedDialogs > 0) {
		 	UDebug.LogWarning("new dialog is not allowed now");
		 	return;
		}
		var dialog = DialogsController.Instance.GetBuyExtraDialog();
		DialogsController.Instance.Show(dialog.gameObject);
	}
	
	private void Update() {
		if(tooltip != null && touchStarted > 0f && !tooltip.panel.enabled) {
			if((Time.time - touchStarted) > touchTime) {
				tooltip.SetText("coin_icon");
				tooltip.Show(transform.localPosition + new Vector3(80f,-40f,0f) * GameController.Instance.dialogsMulty, "bottom", 2.5f);
				return;
			}
		}
	}
}
