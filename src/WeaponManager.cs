using UnityEngine;
using System.Collections;

/// <summary>
/// Each special jewel made charges the weapon; when full it throws projectiles at random jewels.
/// The finishing weapon turns the moves left into projectiles and then ends the level.
/// </summary>
public class WeaponManager : MonoBehaviour
{
	public int chargesToFire = 3;

	private int charges;

	public void Charge(Field field)
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_charging_weapon);
		charges++;
		if (charges >= chargesToFire)
		{
			charges = 0;
			JewelsController.Instance.StartCoroutine(JewelsController.Instance.WeaponKillJewels(true, false));
		}
	}

	public void DoWeapon(bool finishWeapon)
	{
		JewelsController.Instance.StartCoroutine(Fire(finishWeapon));
	}

	private IEnumerator Fire(bool finishWeapon)
	{
		JewelsController jc = JewelsController.Instance;
		yield return jc.StartCoroutine(jc.WeaponKillJewels(true, finishWeapon));
		if (!finishWeapon)
			yield break;
		// The level ends on a settled board, open to swaps again: a weapon charged by the finishing
		// cascades takes the board first and would play on into the map's loading.
		do
		{
			yield return new WaitForSeconds(0.5f);
		}
		while (jc.inReposition || jc.lockers.Count > 0 || !jc.allowPlayerSwap);
		GameLevelController.Instance.DoLevelFinish();
	}
}
