using UnityEngine;

/// <summary>
/// Tooltips of the camp, story and trophies buttons: a press held 0.4 s shows the button's tooltip,
/// and the click that ends it is consumed.
/// </summary>
public class CampStoryTrophiesTooltips : MonoBehaviour
{
	public TooltipManager tooltip;

	private GameObject pressed;
	private float pressStarted;
	private bool longTouch;

	public void OnPress(bool isDown, GameObject from)
	{
		if (isDown)
		{
			pressed = from;
			pressStarted = Time.realtimeSinceStartup;
			longTouch = false;
		}
		else
		{
			longTouch = Time.realtimeSinceStartup - pressStarted > 0.4f;
			pressed = null;
		}
	}

	public bool OnClick()
	{
		return longTouch;
	}

	void Update()
	{
		if (pressed != null && Time.realtimeSinceStartup - pressStarted > 0.4f && !tooltip.panel.enabled)
		{
			NGUITools.SetActive(tooltip.gameObject, true);
			tooltip.SetText("button_" + pressed.name);
			tooltip.Show(pressed.transform.localPosition, "top", 2.5f);
		}
	}
}
