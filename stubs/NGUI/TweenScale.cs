// Stand-in for NGUI's TweenScale: scales an object linearly to a target scale over a duration.
using UnityEngine;

public class TweenScale : MonoBehaviour
{
	private Vector3 from;
	private Vector3 to;
	private float duration;
	private float elapsed;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = go.GetComponent<TweenScale>();
		if (tw == null)
		{
			tw = go.AddComponent<TweenScale>();
		}
		tw.from = go.transform.localScale;
		tw.to = scale;
		tw.duration = duration;
		tw.elapsed = 0f;
		tw.enabled = true;
		if (duration <= 0f)
		{
			go.transform.localScale = scale;
			tw.enabled = false;
		}
		return tw;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / duration);
		transform.localScale = from + (to - from) * t;
		if (t >= 1f)
		{
			enabled = false;
		}
	}
}
