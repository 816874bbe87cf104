/*
 * Plays the select sound, marks user activity and reports clicks to
 * TutorialPanelManager.BoxClicked as type "box"; drags go unchanged to BoxDrag with the same
 * target and step.
 */
using UnityEngine;

public class TutorialIngameBoxesManager : MonoBehaviour
{
	public TutorialPanelManager panelManager;

	[HideInInspector]
	public int targetField;

	[HideInInspector]
	public string actionStep;

	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		UDebug.Log(string.Empty);
		this.panelManager.BoxClicked(this.targetField, this.actionStep, "box");
	}

	private void OnDrag(Vector2 delta)
	{
		UDebug.Log("delta = " + delta);
		this.panelManager.BoxDrag(this.targetField, this.actionStep, delta, "box");
	}
}
