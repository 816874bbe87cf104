/*
 * Passes clicks to TutorialPanelManager.BoxClicked with the targetField, actionStep and targetType
 * that other code assigns.
 */
using UnityEngine;

public class TutorialCircleManager : MonoBehaviour
{
	public TutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;

	[HideInInspector]
	public string actionStep;

	[HideInInspector]
	public string targetType;

	public void OnClick()
	{
		this.panelManager.BoxClicked(this.targetField, this.actionStep, this.targetType);
	}
}
