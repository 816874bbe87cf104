/*
 * Presents one trophy slot in TrophiesDialog. Init places the slot, sizes its background for the
 * holder type, applies mirroring and tilt, then shows either the trophy icon fitted to the frame
 * for opened items or localized teaser text for locked ones, and calls Show. Clicks on opened
 * items go to the dialog; horizontal drags add up until they pass 150 units and then page the
 * dialog within screens 1 to 4.
 */
using System.Collections;
using UnityEngine;

public class TrophiesHolder : MonoBehaviour
{
	public TrophiesDialog trophiesDialog;

	public UISprite background;

	public UISprite icon;

	public UILocalize backgroundDescription;

	/// <summary>
	/// Running drag sum, reset on each page turn.
	/// </summary>
	private Vector2 dragTotal;

	private int itemId;

	/// <summary>
	/// Whether the trophy is unlocked, read once in Init.
	/// </summary>
	private bool open;

	public void Init(Vector3 pos, string backtype, string backrotation, int item, bool mirror = false)
	{
		this.itemId = item;
		this.open = GameController.Instance.IsTrophiesItemOpen(item);
		this.transform.localPosition = pos;
		this.icon.transform.localPosition = new Vector3(0f, 15f, 0f) * GameController.Instance.dialogsMulty;
		this.background.spriteName = "trophies_holder_" + backtype;
		// Holder type "1" gets its own size and a lower icon; any other type uses 174 by 168
		// scaled units.
		if (backtype == "1")
		{
			this.background.width = Mathf.RoundToInt(158f * GameController.Instance.dialogsMulty);
			this.background.height = Mathf.RoundToInt(184f * GameController.Instance.dialogsMulty);
			this.icon.transform.localPosition = new Vector3(0f, 5f, 0f) * GameController.Instance.dialogsMulty;
		}
		else
		{
			this.background.width = Mathf.RoundToInt(174f * GameController.Instance.dialogsMulty);
			this.background.height = Mathf.RoundToInt(168f * GameController.Instance.dialogsMulty);
		}
		float yRotation = 0f;
		// Mirroring flips only the background about y; icon and text are not mirrored.
		if (mirror)
		{
			yRotation = 180f;
		}
		// A backrotation other than "none", "left" or "right" leaves all rotations unchanged.
		if (backrotation == "none")
		{
			this.background.transform.localRotation = Quaternion.Euler(0f, yRotation, 0f);
			this.icon.transform.localRotation = Quaternion.identity;
			this.backgroundDescription.transform.localRotation = Quaternion.identity;
		}
		else if (backrotation == "left")
		{
			this.background.transform.localRotation = Quaternion.Euler(0f, yRotation, 0f);
			this.icon.transform.localRotation = Quaternion.Euler(0f, 0f, -8f);
			this.backgroundDescription.transform.localRotation = Quaternion.Euler(0f, 0f, -8f);
		}
		else if (backrotation == "right")
		{
			this.background.transform.localRotation = Quaternion.Euler(0f, yRotation, 0f);
			this.icon.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
			this.backgroundDescription.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
		}
		if (this.open)
		{
			this.InitItem(item);
			NGUITools.SetActive(this.backgroundDescription.gameObject, false);
		}
		else
		{
			this.icon.enabled = false;
			NGUITools.SetActive(this.backgroundDescription.gameObject, true);
			this.backgroundDescription.key = "trophy_" + item + "_pre";
			this.backgroundDescription.Localize();
		}
		this.Show();
	}

	public void Show()
	{
		base.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		NGUITools.SetActive(base.gameObject, true);
		base.StartCoroutine(this.InitCollider());
	}

	private IEnumerator InitCollider()
	{
		yield return new WaitForSeconds(0.5f);
		base.GetComponent<Collider>().enabled = true;
		yield break;
	}

	public void Hide()
	{
		NGUITools.SetActive(base.gameObject, false);
	}

	private void OnClick()
	{
		SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
		GameController.Instance.UserActive();
		if (this.open)
		{
			this.trophiesDialog.OnItemClick(this.itemId, base.transform.localPosition);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (!base.GetComponent<Collider>().enabled)
		{
			return;
		}
		// Leftward drags count only below screen 4 and rightward only above screen 1, so the sum
		// never builds toward a missing page.
		if (delta.x < 0f && this.trophiesDialog.currentScreen < 4)
		{
			this.dragTotal += delta;
		}
		if (delta.x > 0f && this.trophiesDialog.currentScreen > 1)
		{
			this.dragTotal += delta;
		}
		// E.g. three rightward drags of 60 sum to 180, past 150, moving from screen 2 to 1.
		if (this.dragTotal.x > 150f && this.trophiesDialog.currentScreen > 1)
		{
			this.trophiesDialog.currentScreen--;
			this.trophiesDialog.ShowCurrentScreen();
			this.dragTotal = Vector2.zero;
			// With the collider off, later OnDrag calls return early until Show's coroutine
			// re-enables it half a second later.
			base.GetComponent<Collider>().enabled = false;
		}
		if (this.dragTotal.x < -150f && this.trophiesDialog.currentScreen < 4)
		{
			this.trophiesDialog.currentScreen++;
			this.trophiesDialog.ShowCurrentScreen();
			this.dragTotal = Vector2.zero;
			base.GetComponent<Collider>().enabled = false;
		}
	}

	private void InitItem(int item)
	{
		this.icon.enabled = true;
		this.icon.spriteName = "trophies_" + item;
		this.icon.MakePixelPerfect();
		// Fits the icon's longer side to 55% of the background's longer side, keeping aspect; e.g.
		// a 158 by 184 background gives 101.2, so a 200 by 100 icon scales by 0.506 to 101 by 51.
		float maxWidth = this.background.width * 0.55f;
		float maxHeight = this.background.height * 0.55f;
		float iconWidth = this.icon.width;
		float iconHeight = this.icon.height;
		float frameSide = Mathf.Max(maxWidth, maxHeight);
		float iconSide = Mathf.Max(iconWidth, iconHeight);
		float scale = frameSide / iconSide;
		this.icon.width = Mathf.RoundToInt(this.icon.width * scale);
		this.icon.height = Mathf.RoundToInt(this.icon.height * scale);
	}
}
