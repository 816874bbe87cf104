using UnityEngine;

/// <summary>
/// Turning star behind the success screen's title.
/// </summary>
public class BackStarRotate : MonoBehaviour
{
	public float degreesPerSecond = 30f;

	private bool rotating;
	private float angle;

	public void StartAnim()
	{
		rotating = true;
	}

	private void Update()
	{
		if (!rotating)
			return;
		angle += degreesPerSecond * Time.deltaTime;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
}
