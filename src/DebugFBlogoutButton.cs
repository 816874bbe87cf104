/*
 * Clears the stored Facebook flag and the user's Facebook id on click.
 */
using UnityEngine;

public class DebugFBlogoutButton : MonoBehaviour {
		void OnClick () 
		{
			Debug.Log("[DebugFBlogoutButton] DO LOGOUT");
			PlayerPrefs.SetInt("isFB",0);
			UserController.Instance.fbID = string.Empty;
		}
	}
