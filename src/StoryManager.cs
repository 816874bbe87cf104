using UnityEngine;

/// <summary>
/// The story pages of the camp; a tap closes them.
/// </summary>
public class StoryManager : MonoBehaviour
{
	public void Show()
	{
		NGUITools.SetActive(gameObject, true);
	}

	void OnClick()
	{
		GameController.Instance.UserActive();
		NGUITools.SetActive(gameObject, false);
	}
}
