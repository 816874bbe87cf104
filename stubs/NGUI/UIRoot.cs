// Stand-in for NGUI's UIRoot: the top of the UI, whose fixed height sets the UI units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
