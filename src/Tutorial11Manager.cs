/*
 * Receives field ids from Tutorial11ColliderManager clicks and holds a TutorialPanelManager
 * reference.
 */
using UnityEngine;

public class Tutorial11Manager : MonoBehaviour
{
	public TutorialPanelManager tutorialManager;

	public void FieldClicked(int field)
	{
	}
}
