/*
 * Registers itself with GameLevelController on Awake and writes any given score into its label as
 * plain text.
 */
using UnityEngine;

/// <summary>
/// HUD score counter.
/// </summary>
public class PointsCounter : MonoBehaviour
{
	public UILabel label;

	private void Awake()
	{
		GameLevelController.Instance.pointsCounter = this;
	}

	public void SetCounter(int scores)
	{
		label.text = scores.ToString();
	}
}
