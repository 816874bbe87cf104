using UnityEngine;

/// <summary>
/// The camp's close button (CampManager.closeButton): a tap hides the camp and shows the map again,
/// undoing CampIconManager.OnClick.
/// </summary>
public class CampCloseButtonManager : MonoBehaviour
{
	public GameObject map;
	public CampManager camp;

	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		NGUITools.SetActive(map, true);
		NGUITools.SetActive(camp.gameObject, false);
	}
}
