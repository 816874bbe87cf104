using UnityEngine;

/// <summary>
/// The cash counter of the top panel.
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
}
