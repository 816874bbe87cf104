using UnityEngine;
using System.Globalization;

public class CoinsExtraBoxManager : MonoBehaviour {
	public UILabel price;
	public UILabel priceOld;
	public UILabel value;
	public UISprite extraIcon;
	public UISprite valueIcon;
	public UISprite background;
	public UILabel buttonTitle;
	public UISprite buttonBackground;
	
	[HideInInspector]
	public string type;
	[HideInInspector]
	public BuyCoinsDialog dialog;
	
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
		buttonTitle.alpha = alpha;
		buttonBackground.alpha = alpha;
		
		GetComponent<BoxCollider>().enabled = false;
	}

	private void OnClick() {
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		
		int id = _extra.id;
		
		dialog.BuyId(id);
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
			if(type == "coins") {
				if(Config.coinsSlashedPrices.ContainsKey(_extra.id)){
					priceOld.text = "$" + Config.coinsSlashedPrices[_extra.id];
				}
			} else if(type == "cash") {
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
		
		if(type == "coins")
			id -= 1;
		
		extraIcon.spriteName = "buy_" + _extra.name + "_" + id;
		extraIcon.MakePixelPerfect();
	}
	
}
