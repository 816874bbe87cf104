// Stand-in for NGUI's UIRoot: the top of the UI; its height in UI units is the screen's unless the scene sets it.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = Screen.height;
}
