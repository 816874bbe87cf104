using UnityEngine;

/// <summary>
/// Settings button that folds the panel of settings buttons out and in. The buttons report their
/// presses here, so a long press on one of them is not taken as a click.
/// </summary>
public class SettingsPanelSwitcher : MonoBehaviour
{
	public GameObject panel;

	private float pressStarted;
	private bool longPress;

	public void OnPressFromButton(bool isDown, GameObject from)
	{
		if (isDown)
		{
			pressStarted = Time.realtimeSinceStartup;
			longPress = false;
		}
		else
		{
			longPress = Time.realtimeSinceStartup - pressStarted > 0.4f;
		}
	}

	public bool OnClickIsLong()
	{
		return longPress;
	}

	public void OnClick()
	{
		NGUITools.SetActive(panel, !panel.activeSelf);
	}
}
