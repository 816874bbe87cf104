using UnityEngine;

/// <summary>
/// HUD moves counter; when the board settles with no move left, no weapon still to fire and the key
/// incomplete it offers more moves.
/// </summary>
public class MovesCounter : MonoBehaviour
{
	public UILabel label;

	private void Awake()
	{
		GameLevelController.Instance.movesCounter = this;
	}

	public void Init()
	{
		SetCounter(GameLevelController.Instance.movesLeft);
	}

	public void MinusMove()
	{
		GameLevelController.Instance.movesLeft--;
		SetCounter(GameLevelController.Instance.movesLeft);
	}

	public void MinusMoveVisual()
	{
		int shown;
		if (int.TryParse(label.text, out shown) && shown > 0)
			SetCounter(shown - 1);
	}

	public void SetCounter(int moves)
	{
		label.text = moves.ToString();
	}

	public void CheckMovesLeft()
	{
		GameLevelController glc = GameLevelController.Instance;
		if (glc.movesLeft > 0 || (glc.keyParts > 0 && glc.keyPartsCollected == glc.keyParts) || !glc.touchAllowed
			|| JewelsController.Instance.weaponsWaiting > 0)
			return;
		glc.touchAllowed = false;
		DialogsController.Instance.Show(DialogsController.Instance.GetDialog("BuyMovesDialog").gameObject, false);
	}
}
