/*
 * Sets a board cell's tile sprite to blocked or plain from the level-map field at fieldId when the
 * tile starts.
 */
using UnityEngine;

/// <summary>
/// Tile of one board cell.
/// </summary>
public class FieldManager : MonoBehaviour
{
	public UISprite sprite;

	[HideInInspector]
	public int fieldId;

	public Transform tr
	{
		get { return transform; }
	}

	private void Start()
	{
		Field field = JewelsController.Instance.levelMap.fields[fieldId];
		sprite.spriteName = field.blocked ? "field_blocked" : "field";
	}
}
