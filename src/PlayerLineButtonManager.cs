using UnityEngine;

/// <summary>
/// The invite or send-life button of a leaderboard row; "none" hides it.
/// </summary>
public class PlayerLineButtonManager : MonoBehaviour
{
	private string type = "none";

	public void SetType(string newType)
	{
		type = newType;
		NGUITools.SetActive(gameObject, type != "none");
	}

	void OnClick()
	{
		if (type == "none")
		{
			return;
		}
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		transform.parent.GetComponent<Player>().DoAction(type);
	}
}
