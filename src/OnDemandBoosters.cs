using UnityEngine;

/// <summary>
/// The in-level booster bar: bomb, breakice, steal, swap, unlock (the order the tutorials use).
/// The icon of the booster in use is shown active, the others normal.
/// </summary>
public class OnDemandBoosters : MonoBehaviour
{
	public BoosterIngameIconManager[] boosters;

	private void Awake()
	{
		GameLevelController.Instance.onDemandBoosters = this;
	}

	public void UpdateBoostersStates()
	{
		JewelsController jc = JewelsController.Instance;
		for (int i = 0; i < boosters.Length; i++)
		{
			bool active = false;
			switch (boosters[i].boosterName)
			{
			case Boosters.bomb:
				active = jc.boosterBombMode;
				break;
			case Boosters.steal:
				active = jc.boosterStealMode;
				break;
			case Boosters.breakice:
				active = jc.boosterBreakMode;
				break;
			case Boosters.unlock:
				active = jc.boosterUnlockMode;
				break;
			case Boosters.swap:
				active = jc.boosterSwapMode;
				break;
			}
			if (active)
				boosters[i].SetActiveMode();
			else
				boosters[i].SetNormalMode();
		}
	}

	public void SetAvaiableValue(Boosters booster, bool value)
	{
		for (int i = 0; i < boosters.Length; i++)
		{
			if (boosters[i].boosterName == booster)
			{
				boosters[i].avaiable = value;
				boosters[i].SetNormalMode();
			}
		}
	}
}
