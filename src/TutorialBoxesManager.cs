/*
 * Reports clicks to PreLevelTutorialPanelManager.BoxClicked with targetField, actionStep and the
 * fixed type "box", and switches both box renderers on or off together.
 */
using UnityEngine;

public class TutorialBoxesManager : MonoBehaviour
{
	public PreLevelTutorialPanelManager panelManager;

	public Renderer box1;

	public Renderer box2;

	[HideInInspector]
	public int targetField;

	[HideInInspector]
	public string actionStep;

	private void OnClick()
	{
		this.panelManager.BoxClicked(this.targetField, this.actionStep, "box");
	}

	public void EnableBoxRenderers()
	{
		this.box1.enabled = true;
		this.box2.enabled = true;
	}

	public void DisableBoxRenderers()
	{
		this.box1.enabled = false;
		this.box2.enabled = false;
	}
}
