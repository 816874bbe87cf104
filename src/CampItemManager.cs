/*
 * Makes a camp item clickable: each click plays a sound and asks the camp manager to show the
 * item's tooltip, and also flashes a fading yellow outline around the item.
 */
using UnityEngine;
using System.Collections;

public class CampItemManager : MonoBehaviour {

	public UISprite sprite;
    public BoxCollider collider;
	[HideInInspector]
	public int itemId;

	public CampManager manager;

	//---------------------------------------------------------

	private UIDragScrollView panel;

	private bool inOutlineMode;
	//---------------------------------------------------------


	void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		
		GameController.Instance.UserActive();

		manager.OnItemClick(itemId);

		// The flag allows one outline per item at a time; clicks during a fade still show the
		// tooltip but start no new outline.
		if (!inOutlineMode)
		{
			inOutlineMode = true;
			StartCoroutine(DoOutline());
		}
	}

	//---------------------------------------------------------

	IEnumerator DoOutline()
	{
        UDebug.Log(string.Empty);
        
		GameObject outline = NGUITools.AddChild(transform.parent.gameObject, manager.newSprite.gameObject);
		outline.transform.localPosition = transform.localPosition;
		outline.transform.localScale = transform.localScale * 1.03f;
		UISprite outlineSprite = outline.GetComponent<UISprite>();
		outlineSprite.spriteName = sprite.spriteName;
		// One depth below the item and scaled to 1.03, the copy shows only as a yellow rim.
		outlineSprite.depth = sprite.depth - 1;
		outlineSprite.color = new Color32(255, 255, 0, 255);
		outlineSprite.MakePixelPerfect();
		outlineSprite.width = sprite.width;
		outlineSprite.height = sprite.height;
		outlineSprite.enabled = true;

		do
		{
			yield return new WaitForEndOfFrame();
			// Alpha falls by 1.2 per second, so the outline fades out in about 0.83 seconds.
			outlineSprite.alpha -= Time.deltaTime * 1.2f;
		}
		while (outlineSprite.alpha > 0);

		Destroy(outline);
		inOutlineMode = false;
	}
}
