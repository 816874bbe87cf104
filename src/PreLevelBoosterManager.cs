using UnityEngine;

/// <summary>
/// A pre-level booster button of LevelDialog (colour box, star bomb, add moves). A tap selects or
/// unselects it; a selected booster costs its coin price unless one is in stock or it was given
/// free (the booster lessons). Locked until the booster's level.
/// </summary>
public class PreLevelBoosterManager : MonoBehaviour
{
	public UILabel price;
	public UISprite selectedMark;
	public UISprite lockSprite;

	[HideInInspector]
	public bool selected;

	private Boosters boosterName;
	private bool free;
	private LevelDialog dialog;

	private Booster booster
	{
		get
		{
			if (GameController.Instance.boosters == null || !GameController.Instance.boosters.ContainsKey(boosterName.ToString()))
			{
				return null;
			}
			return GameController.Instance.boosters[boosterName.ToString()];
		}
	}

	public int Cost
	{
		get
		{
			if (!selected || free || booster.userCount > 0)
			{
				return 0;
			}
			return booster.coinsPrice;
		}
	}

	public void Init(LevelDialog levelDialog, Boosters name)
	{
		dialog = levelDialog;
		boosterName = name;
		selected = false;
		free = false;
		bool available = booster != null && booster.level <= levelDialog.levelID;
		lockSprite.enabled = !available;
		GetComponent<Collider>().enabled = available;
		price.text = booster == null ? string.Empty : (booster.userCount > 0 ? booster.userCount.ToString() : booster.coinsPrice.ToString());
		selectedMark.enabled = false;
	}

	public void Select(bool toggle, bool isFree)
	{
		selected = toggle ? !selected : true;
		free = isFree;
		selectedMark.enabled = selected;
		dialog.BoostersChanged();
	}

	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_select_booster);
		GameController.Instance.UserActive();
		Select(true, false);
	}

	/// <summary>
	/// Pays for a selected booster (from stock or in coins, through the server) and arms it for the
	/// level.
	/// </summary>
	public void Apply()
	{
		if (!selected)
		{
			return;
		}
		if (!free)
		{
			if (booster.userCount > 0)
			{
				ServerController.Instance.UseBooster(boosterName.ToString());
				booster.userCount--;
			}
			else
			{
				UserController.Instance.Coins -= booster.coinsPrice;
				ServerController.Instance.BuyBooster(boosterName.ToString());
			}
		}
		if (boosterName == Boosters.colorbox)
		{
			GameController.Instance.colorBoxBoost = true;
		}
		if (boosterName == Boosters.starbomb)
		{
			GameController.Instance.starBombBoost = true;
		}
		if (boosterName == Boosters.addmoves)
		{
			GameController.Instance.addMovesBoost = true;
		}
		selected = false;
	}
}
