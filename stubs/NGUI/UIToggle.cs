// Stand-in for NGUI's UIToggle: a checkbox whose state a tap flips.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool value;

	void OnClick()
	{
		value = !value;
	}
}
