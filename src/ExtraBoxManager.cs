using UnityEngine;
using System.Globalization;

public class ExtraBoxManager : MonoBehaviour {
	public UILabel price;
	public UILabel value;
	public UISprite extraIcon;
	public UISprite valueIcon;
	public UISprite background;

	[HideInInspector]
	public string type;
	[HideInInspector]
	public BuyExtraDialog dialog;
	
	private Extra _extra;
	public Extra Extra {
		get {
			return _extra;
		}
		set {
			_extra = value;
			Init();
		}
	}
	
	public void Disable() {
		float alpha = 0.4f;
		price.alpha = alpha;
		value.alpha = alpha;
		extraIcon.alpha = alpha;
		background.alpha = alpha;
		GetComponent<BoxCollider>().enabled = false;
	}
	
	private void OnClick() {
		// The cash shop fills five of the six boxes; the one left without a pack takes no taps.
		if(_extra == null)
			return;
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		int id = _extra.id;
		if(id > 5 && id < 11)
			id -= 5;
		if(id > 10)
			id -= 10;
		
		UIToggle tog = null;
		
		if(_extra.id == 15)
			id = 5;
		if(_extra.id == 16)
			id = 5;
		
		if(type == "lives") {
			Debug.Log("[ExtraBoxManager] [OnClick] lives - checkbox id = " + (4 - id));	
			tog = dialog.checkBoxes[id - 1];
		} else {
			if(_extra.id < 14)
				id--;

			Debug.Log("[ExtraBoxManager] [OnClick] boosters - checkbox id = " + (4 - id));
			tog = dialog.checkBoxes[System.Array.IndexOf(dialog.extraBoxes, this)];	
		}

		dialog.ResetCheckboxes();
		tog.value = true;
	}
	
	private void Init() {
		price.text = "$" + (_extra.price / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		
		if(type == "lives") {
			if(valueIcon != null)
				valueIcon.enabled = false;
			
			UILocalize localize = value.gameObject.GetComponent<UILocalize>();
			
			if(localize == null)
				localize = value.gameObject.AddComponent<UILocalize>();
			
			localize.key = "Dialogs.BuyExtra.ExtraLiveDescription" + (_extra.id - 10);
#if UNITY_EDITOR
			value.text = "+" + _extra.value;
#endif
		} else {
			valueIcon.enabled = true;
			if(type == "coins") {
				valueIcon.spriteName = "coin_price_icon";
				valueIcon.MakePixelPerfect();
			} else if(type == "cash") {
				valueIcon.spriteName = "icon_cash_background";
				valueIcon.MakePixelPerfect();
			}
			
			NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
			numberFormat.NumberDecimalDigits = 0;
			numberFormat.NumberGroupSeparator = ",";
			
			value.text = string.Format(numberFormat, "{0:N}", _extra.value);
		}

		extraIcon.spriteName = "buy_" + _extra.name + "_" + _extra.id;
		if(type == "lives")
			extraIcon.spriteName = "buy_" + _extra.name + "_" + (_extra.id - 10);  
		
		int id = _extra.id;
		if(type == "lives") 
			id -= 10;
		
		if(id == 15) 
			id = 5;
		if(id == 16) 
			id = 10;
		
		extraIcon.spriteName = "buy_" + _extra.name + "_" + id;

		extraIcon.MakePixelPerfect();
	}
	
}
