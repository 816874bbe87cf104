/*
 * Flips the stored console_enabled preference between 1 and 0 on each click; a missing key counts
 * as off, so the first click stores 1.
 */
using UnityEngine;

public class ConsoleButtonManager : MonoBehaviour {
	public SettingsPanelSwitcher settingsButton;
	
	private void OnClick() {
		if(PlayerPrefs.HasKey("console_enabled") && PlayerPrefs.GetInt("console_enabled") == 1)
			PlayerPrefs.SetInt("console_enabled", 0);
		else
			PlayerPrefs.SetInt("console_enabled", 1);
		
		Console console = FindObjectOfType(typeof(Console)) as Console;
		if(console != null) {
		}
	}
}
