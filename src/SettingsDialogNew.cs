/*
 * Toggles the sound and music flags, stored in PlayerPrefs as 0 or 1, and switches the
 * localisation language, redrawing the off markers or language flags after each change.
 */
using UnityEngine;

/// <summary>
/// Settings: "sound" and "music" switch effects and music on and off, a language code
/// (a key of GameController.languages) changes the language, anything else closes.
/// </summary>
public class SettingsDialogNew : DialogsParent
{
	public UISprite soundOff;
	public UISprite musicOff;

	public override void InitDialog()
	{
		base.InitDialog();
		ShowStates();
	}

	public override void DoAction(string actionType = "")
	{
		if (actionType == "sound")
		{
			// A missing key counts as on, so the first press writes 0.
			PlayerPrefs.SetInt("sound", IsOn("sound") ? 0 : 1);
			PlayerPrefs.Save();
			ShowStates();
		}
		else if (actionType == "music")
		{
			PlayerPrefs.SetInt("music", IsOn("music") ? 0 : 1);
			PlayerPrefs.Save();
			// Music starts or stops at once; the sound flag is only stored.
			if (GameController.Instance.currentMusic != null)
			{
				if (IsOn("music"))
				{
					GameController.Instance.currentMusic.Play();
				}
				else
				{
					GameController.Instance.currentMusic.Stop();
				}
			}
			ShowStates();
		}
		else if (GameController.languages.ContainsKey(actionType))
		{
			GameController.localeLang = actionType;
			PlayerPrefs.SetString("language", actionType);
			PlayerPrefs.Save();
			Localization.language = GameController.languages[actionType];
			// FindObjectsOfTypeAll also returns inactive objects, so hidden flag buttons update
			// too.
			foreach (LanguageButtonManager flag in Resources.FindObjectsOfTypeAll(typeof(LanguageButtonManager)))
			{
				flag.UpdateFlag();
			}
		}
		else
		{
			DialogsController.Instance.Close(gameObject, true);
		}
	}

	private bool IsOn(string key)
	{
		// A key is on when it is absent or nonzero.
		return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) != 0;
	}

	private void ShowStates()
	{
		soundOff.enabled = !IsOn("sound");
		musicOff.enabled = !IsOn("music");
	}
}
