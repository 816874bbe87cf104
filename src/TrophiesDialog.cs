using UnityEngine;

/// <summary>
/// The trophy shelf: trophies 1..30 on four screens of eight slots, paged by a swipe on a slot.
/// An open trophy shows its name when tapped.
/// </summary>
public class TrophiesDialog : DialogsParent
{
	public TrophiesHolder[] holders;
	public TooltipManager tooltip;

	public int currentScreen = 1;

	private const int trophiesCount = 30;

	public override void InitDialog()
	{
		base.InitDialog();
		currentScreen = 1;
		ShowCurrentScreen();
	}

	public void ShowCurrentScreen()
	{
		for (int i = 0; i < holders.Length; i++)
		{
			int item = (currentScreen - 1) * holders.Length + i + 1;
			if (item > trophiesCount)
			{
				holders[i].Hide();
				continue;
			}
			int column = i % 4;
			int row = i / 4;
			Vector3 pos = new Vector3((column - 1.5f) * 180f, 100f - row * 200f, 0f) * GameController.Instance.dialogsMulty;
			holders[i].trophiesDialog = this;
			holders[i].Init(pos, (i % 2 + 1).ToString(), column < 2 ? "left" : "right", item, column >= 2);
		}
	}

	public void OnItemClick(int itemId, Vector3 localPos)
	{
		NGUITools.SetActive(tooltip.gameObject, true);
		tooltip.SetText("trophy_" + itemId + "_name");
		tooltip.Show(localPos, "top", 2.5f);
	}
}
