/*
 * Forwards a click on this collider to manager41.FieldClicked with its fieldId.
 */
using UnityEngine;

public class Tutorial41ColliderManager : MonoBehaviour
{
	public Tutorial41Manager manager41;

	public int fieldId;

	private void OnClick()
	{
		this.manager41.FieldClicked(this.fieldId);
	}
}
