// Stand-in for NGUI's UIPanel: the clipping region and alpha of a group of widgets.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;
	public Vector2 clipOffset;
}
