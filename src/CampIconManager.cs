/*
 * Routes taps on a camp icon: presses go to the shared tooltip manager, and a click the tooltip
 * does not consume opens the linked camp view and hides the map.
 */
using UnityEngine;

public class CampIconManager : MonoBehaviour {

	public GameObject map;
	public CampManager camp;
	public CampStoryTrophiesTooltips tooltipManager;

	//---------------------------------------------------------

	void OnPress(bool isDown)
	{
		tooltipManager.OnPress(isDown, gameObject);
	}

	void OnClick()
	{
		GameController.Instance.UserActive();

		if (tooltipManager.OnClick())
			return;

		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);		


		if (camp != null)
		{	
			NGUITools.SetActive(camp.gameObject, true);
			camp.Show();
			NGUITools.SetActive(map, false);
		}
		else
			Debug.LogError("[CampIconManager] [OnClick] GameObject [" + gameObject.name + "] requires link to CampManager");
	}
}
