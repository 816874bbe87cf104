using UnityEngine;

/// <summary>
/// Projectile of the weapon, thrown at one field (pooled).
/// </summary>
public class WeaponBombManager : MonoBehaviour
{
	[HideInInspector]
	public int toFieldId;
	[HideInInspector]
	public bool finishWeapon;
	[HideInInspector]
	public bool doRepositionAfter;

	public void Kill()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.game_use_dynamite);
		this.Recycle();
	}
}
