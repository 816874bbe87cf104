/*
 * Forwards a click on this collider to manager11.FieldClicked with its fieldId.
 */
using UnityEngine;

public class Tutorial11ColliderManager : MonoBehaviour
{
	public Tutorial11Manager manager11;

	public int fieldId;

	private void OnClick()
	{
		this.manager11.FieldClicked(this.fieldId);
	}
}
