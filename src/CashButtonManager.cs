using UnityEngine;

/// <summary>
/// The cash counter of the top panel; a tap opens the cash shop (BuyExtraDialog) when no dialog is up.
/// </summary>
public class CashButtonManager : MonoBehaviour
{
	public UILabel label;

	public int Counter
	{
		set
		{
			label.text = value.ToString();
		}
	}

	void Start()
	{
		GameController.Instance.cashButton = this;
		Counter = UserController.Instance.Cash;
	}

	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		if (DialogsController.Instance.OpenedDialogs > 0)
		{
			return;
		}
		BuyExtraDialog dialog = DialogsController.Instance.GetDialog("BuyExtraDialog") as BuyExtraDialog;
		dialog.buyType = "cash";
		DialogsController.Instance.Show(dialog.gameObject);
	}
}
