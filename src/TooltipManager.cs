/*
 * Shows localised text for a set time: SetText fills the label, Show places and enables the panel
 * with a deadline, and Update disables the panel once Time.time passes it.
 */
using UnityEngine;

/// <summary>
/// A short text bubble shown next to an icon for a few seconds.
/// </summary>
public class TooltipManager : MonoBehaviour
{
	public UIPanel panel;
	public UILocalize text;

	[HideInInspector]
	public Boosters boosterName;

	private float hideTime;

	public void Init()
	{
		// breakice uses the key "destroy_description"; other boosters use their name plus
		// "_description", for example bomb gives "bomb_description".
		SetText(boosterName == Boosters.breakice ? "destroy_description" : boosterName + "_description");
	}

	public void SetText(string key, string[] args = null, string prefix = "", string postfix = "")
	{
		text.key = key;
		text.values = args;
		text.Localize();
		UILabel label = text.GetComponent<UILabel>();
		// Prefix and postfix are added after Localize, so they stay outside the localised text.
		label.text = prefix + label.text + postfix;
	}

	public void Show(Vector3 position, string side, float seconds = 2.5f)
	{
		NGUITools.SetActive(gameObject, true);
		transform.localPosition = position;
		panel.enabled = true;
		// The deadline uses the scaled Time.time; the default lifetime is 2.5 s.
		hideTime = Time.time + seconds;
	}

	public void Hide()
	{
		panel.enabled = false;
	}

	private void Update()
	{
		// Hide only disables the panel; the game object stays active.
		if (panel.enabled && Time.time > hideTime)
			Hide();
	}
}
