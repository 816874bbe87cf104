/*
 * Builds the gifts dialog's rows on each InitDialog by cloning a hidden template row once per
 * gift. Each row is wired to its gift, its index and this dialog, and the rows are then stacked
 * vertically.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gifts inbox: one GiftLineManager row per gift in GiftsController.gifts.
/// </summary>
public class GiftsDialog : DialogsParent
{
	public GiftLineManager linePrefab;
	public Transform linesHolder;

	public int tabMode;
	public bool clickAllowed = true;

	private const float lineHeight = 90f;

	private List<GameObject> lines = new List<GameObject>();

	public override void InitDialog()
	{
		base.InitDialog();
		clickAllowed = true;
		NGUITools.SetActive(linePrefab.gameObject, false);
		// Old rows are destroyed first, so reopening the dialog does not duplicate them.
		ClearLines();
		List<Gift> gifts = GiftsController.Instance.gifts;
		for (int i = 0; gifts != null && i < gifts.Count; i++)
		{
			GameObject line = (GameObject)Instantiate(linePrefab.gameObject);
			line.transform.parent = linesHolder;
			line.transform.localScale = Vector3.one;
			GiftLineManager manager = line.GetComponent<GiftLineManager>();
			manager.gift = gifts[i];
			manager.dialog = this;
			manager.num = i;
			NGUITools.SetActive(line, true);
			line.GetComponentInChildren<GiftLineButtonManager>().man = manager;
			manager.Init();
			lines.Add(line);
		}
		PlaceLines();
	}

	public void RemoveLine(GameObject line)
	{
		lines.Remove(line);
		Destroy(line);
		PlaceLines();
	}

	private void ClearLines()
	{
		for (int i = 0; i < lines.Count; i++)
		{
			Destroy(lines[i]);
		}
		lines.Clear();
	}

	private void PlaceLines()
	{
		for (int i = 0; i < lines.Count; i++)
		{
			// Rows go down by 90 units scaled by dialogsMulty; e.g. index 2 with 1.5 sits at y
			// -270. RemoveLine restacks the rows to close the gap.
			lines[i].transform.localPosition = new Vector3(0f, -i * lineHeight * GameController.Instance.dialogsMulty, 0f);
		}
	}
}
