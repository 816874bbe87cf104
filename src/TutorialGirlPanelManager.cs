/*
 * Shows localized tutorial text and an optional tap hint. SetText swaps the localization key;
 * SetMouse turns the hint on or off, and while it is on Update alternates the sprite between
 * "tap_anim_on" and "tap_anim_off" every 0.7 seconds. In "phone" mode Start shrinks the text to
 * 70%.
 */
using UnityEngine;

public class TutorialGirlPanelManager : MonoBehaviour
{
	public UILocalize description;

	public UISprite mouseSprite;

	public string mode;

	private bool needMouse;

	private float mouseDeltaTimeSwitch = 0.7f;

	private bool currentStatus;

	private float mouseLastTimeSwitch;

	private void Start()
	{
		DialogsController.Instance.InitDialogToScreen(base.gameObject);
		if (this.mode == "phone")
		{
			this.description.transform.localScale *= 0.7f;
		}
	}

	public void SetText(string key)
	{
		this.description.key = key;
		this.description.Localize();
	}

	public void SetMouse(bool status)
	{
		if (status)
		{
			this.needMouse = true;
			this.mouseSprite.enabled = true;
		}
		else
		{
			this.needMouse = false;
			this.mouseSprite.enabled = false;
		}
	}

	private void Update()
	{
		// The sprite is re-enabled on each switch, so the blink swaps sprite names rather than
		// visibility.
		if (this.needMouse && this.mouseLastTimeSwitch + this.mouseDeltaTimeSwitch < Time.time)
		{
			this.mouseSprite.enabled = true;
			this.mouseLastTimeSwitch = Time.time;
			if (this.currentStatus)
			{
				this.currentStatus = false;
				this.mouseSprite.spriteName = "tap_anim_off";
				this.mouseSprite.MakePixelPerfect();
			}
			else
			{
				this.currentStatus = true;
				this.mouseSprite.spriteName = "tap_anim_on";
				this.mouseSprite.MakePixelPerfect();
			}
		}
	}
}
