/*
 * Drives one offer box in the buy-lives dialog. Assigning Extra fills the box at once, so type
 * must be set before it. Init formats the price and shows either a localized lives description or
 * a grouped amount with a coins or cash icon. It then picks the offer icon. A click hands the
 * offer id to the dialog's BuyId, and Disable dims the box and turns off its collider.
 */
using UnityEngine;

public class LivesExtraBoxManager : MonoBehaviour {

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
    public BuyLivesDialog dialog;

    private Extra _extra;
    /// <summary>
    /// The setter runs Init on every assignment, including when the same offer is assigned again.
    /// </summary>
    public Extra Extra
    {
        get
        {
            return _extra;
        }

        set
        {
            _extra = value;
            Init();
        }
    }

    public void Disable()
    {
        float dimmedAlpha = 0.4f;
        this.price.alpha = dimmedAlpha;
        this.value.alpha = dimmedAlpha;
        extraIcon.alpha = dimmedAlpha;
        background.alpha = dimmedAlpha;
        buttonTitle.alpha = dimmedAlpha;
        buttonBackground.alpha = dimmedAlpha;
        // NGUI sends OnClick only to objects with an enabled collider, so the box stops reacting.
        this.GetComponent<BoxCollider>().enabled = false;

    }

    void OnClick()
    {

        SoundEffectsController.Instance.PlayEffect( soundEffectsTypes.ui_select );

        GameController.Instance.UserActive();

        int purchaseId = _extra.id;
        dialog.BuyId( purchaseId );
    }

    void Init()
    {
        // The price is stored in cents: 199 becomes "$1.99", always with a dot, whatever the
        // device culture.
        price.text = "$" + ((float)_extra.price / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

        if (type == "lives")
        {
            if (valueIcon != null)
            {
                valueIcon.enabled = false;
            }

            UILocalize valueLocalize = value.gameObject.GetComponent<UILocalize>();
            if (valueLocalize == null)
            {
                valueLocalize = value.gameObject.AddComponent<UILocalize>();
            }

            // Lives offers start at id 11: 11 picks the week text, 12 the day text, 13 the extra
            // slot, 14 the refill; any other id leaves the key unchanged.
            int offerNumber = _extra.id - 10;

            if (offerNumber == 1)
                valueLocalize.key = "info_livesForWeek";
            if (offerNumber == 2)
                valueLocalize.key = "info_livesForDay";
            if (offerNumber == 3)
                valueLocalize.key = "info_additionalSlot";
            if (offerNumber == 4)
                valueLocalize.key = "info_refill";
        }
        else
        {
            valueIcon.enabled = true;

            if (type == "coins")
            {
                valueIcon.spriteName = "coin_price_icon";
                valueIcon.MakePixelPerfect();
            }
            else if (type == "cash")
            {
                valueIcon.spriteName = "icon_cash_background";
                valueIcon.MakePixelPerfect();
            }

            // en-US with no decimals and comma grouping, so a value of 25000 shows as "25,000".
            System.Globalization.NumberFormatInfo numberFormatInfo = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            numberFormatInfo.NumberDecimalDigits = 0;
            numberFormatInfo.NumberGroupSeparator = ",";

            value.text = string.Format(numberFormatInfo, "{0:N}", new object[] { _extra.value });
        }

        // The icon name is assigned up to three times, and the assignment after the index mapping
        // below decides it.
        extraIcon.spriteName = "buy_" + _extra.name + "_" + _extra.id.ToString();

        if (type == "lives")
        {
            extraIcon.spriteName = "buy_" + _extra.name + "_" + (_extra.id - 10).ToString();
        }
        
        
        int iconIndex = _extra.id;


        if (type == "lives")
        {
            iconIndex -= 10;
        }

        // Maps index 15 to 5 and 16 to 10: an offer named n with id 15, or a lives offer with id
        // 25, ends as "buy_n_5".
        if (iconIndex == 15)
        {
            iconIndex = 5;
        }

        if (iconIndex == 16)
        {
            iconIndex = 10;
        }

        extraIcon.spriteName = "buy_" + _extra.name + "_" + iconIndex.ToString();

        extraIcon.MakePixelPerfect();

    }
}
