using UnityEngine;

/// <summary>
/// The buy button of BuyExtraDialog; an inactive button is faded and takes no taps.
/// </summary>
public class BuyExtraButtonManager : MonoBehaviour
{
	public UISprite background;

	public bool Active
	{
		set
		{
			GetComponent<Collider>().enabled = value;
			background.alpha = value ? 1f : 0.5f;
		}
	}

	void OnClick()
	{
		Transform t = transform.parent;
		while (t != null && t.GetComponent<BuyExtraDialog>() == null)
		{
			t = t.parent;
		}
		t.GetComponent<BuyExtraDialog>().Buy();
	}
}
