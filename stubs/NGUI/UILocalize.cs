// Stand-in for the game's copy of NGUI's UILocalize: puts a key's text on the sibling label. No localisation
// text is shipped, so a key shows as itself (with no key the raw value), its values (the text's arguments) after it
// in brackets. postFixValue is appended.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;
	public string value = "";
	public string[] values = new string[0];
	public string postFixValue = "";

	private bool started;

	void OnEnable()
	{
		if (started)
		{
			Localize();
		}
	}

	void Start()
	{
		started = true;
		Localize();
	}

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			string args = values != null && values.Length > 0 ? " [" + string.Join(", ", values) + "]" : "";
			label.text = (string.IsNullOrEmpty(key) ? value : key) + args + postFixValue;
		}
	}
}
