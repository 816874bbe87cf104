using UnityEngine;

/// <summary>
/// Shows the end of a level: the result board, then the success screen with its stars or the game
/// over screen (each loads the map by itself).
/// </summary>
public class FinishLevelAnimationManager : MonoBehaviour
{
	public FinishLevelBoardManager board;
	public FinishSuccessManager finishSuccess;
	public GameOverManager gameOver;

	private void Awake()
	{
		NGUITools.SetActive(finishSuccess.gameObject, false);
		NGUITools.SetActive(gameOver.gameObject, false);
	}

	public void Show(bool success, int stars)
	{
		board.DoAnimation(success);
		if (success)
		{
			SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_level_complete);
			finishSuccess.stars = stars;
			NGUITools.SetActive(finishSuccess.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(gameOver.gameObject, true);
		}
	}
}
