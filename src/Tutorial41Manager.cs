/*
 * Relays clicked field ids from Tutorial41ColliderManager to
 * TutorialPanelManager.Tutorial41FieldAction.
 */
using UnityEngine;

public class Tutorial41Manager : MonoBehaviour
{
	public TutorialPanelManager tutorialManager;

	public void FieldClicked(int field)
	{
		this.tutorialManager.Tutorial41FieldAction(field);
	}
}
