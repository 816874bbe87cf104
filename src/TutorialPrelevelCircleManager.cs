/*
 * Plays the select sound and marks user activity, then passes the click to
 * PreLevelTutorialPanelManager.BoxClicked with its targetField, actionStep and targetType.
 */
using UnityEngine;

public class TutorialPrelevelCircleManager : MonoBehaviour
{
	public PreLevelTutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;

	[HideInInspector]
	public string actionStep;

	[HideInInspector]
	public string targetType;

	public void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		this.panelManager.BoxClicked(this.targetField, this.actionStep, this.targetType);
	}
}
