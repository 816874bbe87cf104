// Stand-in for the game's copy of NGUI's UIDragObject: drags move the target; on release, and when CheckBounds is
// called, the target is pushed back so its widgets cover the panel's clip region (or the screen), or stay inside it
// when they are smaller.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public UIPanel panelRegion;

	void OnDrag(Vector2 delta)
	{
		if (target != null)
		{
			target.localPosition += new Vector3(delta.x, delta.y, 0f);
		}
	}

	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			CheckBounds();
		}
	}

	// Drags move the target at once and keep no momentum, so there is none to stop.
	public void CancelMovement()
	{
	}

	public void CheckBounds()
	{
		if (target == null || panelRegion == null)
		{
			return;
		}
		UIWidget[] widgets = target.gameObject.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return;
		}
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			float left = w.pivot == UIWidget.Pivot.Left ? 0f : -w.width * 0.5f;
			AddCorner(w.transform, left, -w.height * 0.5f, ref min, ref max);
			AddCorner(w.transform, left + w.width, w.height * 0.5f, ref min, ref max);
		}
		Vector4 clip = panelRegion.clipRange;
		Vector2 size = clip.z > 0f && clip.w > 0f ? new Vector2(clip.z, clip.w) : new Vector2(Screen.width, Screen.height);
		float cx = clip.x + panelRegion.clipOffset.x;
		float cy = clip.y + panelRegion.clipOffset.y;
		Vector3 pos = target.localPosition;
		pos.x += Shift(min.x, max.x, cx - size.x * 0.5f, cx + size.x * 0.5f);
		pos.y += Shift(min.y, max.y, cy - size.y * 0.5f, cy + size.y * 0.5f);
		target.localPosition = pos;
	}

	private void AddCorner(Transform t, float x, float y, ref Vector2 min, ref Vector2 max)
	{
		for (; ; t = t.parent)
		{
			x = t.localPosition.x + t.localScale.x * x;
			y = t.localPosition.y + t.localScale.y * y;
			if (t == target)
			{
				break;
			}
		}
		min.x = System.Math.Min(min.x, x);
		min.y = System.Math.Min(min.y, y);
		max.x = System.Math.Max(max.x, x);
		max.y = System.Math.Max(max.y, y);
	}

	private static float Shift(float min, float max, float regionMin, float regionMax)
	{
		bool covers = max - min >= regionMax - regionMin;
		if (covers ? min > regionMin : min < regionMin)
		{
			return regionMin - min;
		}
		if (covers ? max < regionMax : max > regionMax)
		{
			return regionMax - max;
		}
		return 0f;
	}
}
