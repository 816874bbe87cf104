/*
 * Pulses a sprite's alpha between 0.1 and 1 in steps of 0.1 every 0.05 seconds, reversing
 * direction at each bound.
 */
using UnityEngine;

public class BoosterIconAnim : MonoBehaviour
{
	public UISprite sprite;

	private float animUpdateDelta = 0.05f;

	private float lastAnimDid;

	private float currentDelta = 0.1f;

	private float currentAlpha;

	private void Update()
	{
		if (Time.time - this.animUpdateDelta >= this.lastAnimDid)
		{
			this.lastAnimDid = Time.time;
			this.currentAlpha += this.currentDelta;
			// Each bound is clamped before the step flips sign, so alpha never leaves the range.
			if (this.currentAlpha > 1f)
			{
				this.currentAlpha = 1f;
				this.currentDelta *= -1f;
			}
			if (this.currentAlpha < 0.1f)
			{
				this.currentAlpha = 0.1f;
				this.currentDelta *= -1f;
			}
			this.sprite.alpha = this.currentAlpha;
		}
	}
}
