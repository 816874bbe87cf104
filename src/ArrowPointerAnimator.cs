using UnityEngine;

/// <summary>
/// Bobs the tutorial arrow around its base position. A move made by other code becomes the new base.
/// </summary>
public class ArrowPointerAnimator : MonoBehaviour
{
	public Vector3 objBasePosition;
	private const float amplitude = 10f;
	private const float speed = 6f;

	private Vector3 lastPosition;

	void OnEnable()
	{
		objBasePosition = transform.localPosition;
		lastPosition = objBasePosition;
	}

	void Update()
	{
		if (transform.localPosition != lastPosition)
		{
			objBasePosition = transform.localPosition;
		}
		lastPosition = objBasePosition + new Vector3(0f, Mathf.Sin(Time.time * speed) * amplitude * GameController.Instance.dialogsMulty, 0f);
		transform.localPosition = lastPosition;
	}
}
