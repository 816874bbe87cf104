/*
 * Represents one board cell. InitField builds a cell from a single level map symbol and, for cells
 * that hold a jewel, adds a new jewel to JewelsController.levelMap under the next id after
 * lastIdAdded and stores that id in the cell. Clone copies every value, including the jewel id,
 * without creating a new jewel.
 */
using UnityEngine;

public class Field : MyNullable
{
	public FieldManager fManager;

	public bool exists;

	public bool finisher;

	public bool openTop;

	public bool openBottom;

	public bool openLeft;

	public bool openRight;

	public bool blocked;

	public int id;

	public int x;

	public int y;

	/// <summary>
	/// -1 means no jewel; empty, blocked and unknown symbol cells keep this value.
	/// </summary>
	private int _jewelId = -1;

	public int JewelId()
	{
		return this._jewelId;
	}

	public void SetJewelId(int jewelId)
	{
		this._jewelId = jewelId;
	}

	public static Field InitField(string symbol)
	{
		Field field = new Field();
		// The id is computed up front but written to lastIdAdded only in jewel branches, so "-"
		// and "#" use no id; e.g. lastIdAdded 7 gives the next jewel id 8.
		int jewelId = JewelsController.Instance.lastIdAdded + 1;
		if (symbol == "-")
		{
			field.exists = false;
			return field;
		}
		// These standard jewel symbols differ only in the arguments passed to InitStandartJewel.
		if (symbol == "o" || symbol == "O")
		{
			field.exists = true;
			JewelsController.Instance.lastIdAdded = jewelId;
			JewelsController.Instance.levelMap.jewels.Add(jewelId, Jewel.InitStandartJewel(0, false, false, false, false));
			field.SetJewelId(jewelId);
			return field;
		}
		if (symbol == "/")
		{
			field.exists = true;
			JewelsController.Instance.lastIdAdded = jewelId;
			JewelsController.Instance.levelMap.jewels.Add(jewelId, Jewel.InitStandartJewel(1, false, false, false, false));
			field.SetJewelId(jewelId);
			return field;
		}
		if (symbol == "x" || symbol == "X")
		{
			field.exists = true;
			JewelsController.Instance.lastIdAdded = jewelId;
			JewelsController.Instance.levelMap.jewels.Add(jewelId, Jewel.InitStandartJewel(2, false, false, false, false));
			field.SetJewelId(jewelId);
			return field;
		}
		if (symbol == "#")
		{
			field.exists = true;
			field.blocked = true;
			field.SetJewelId(-1);
			return field;
		}
		if (symbol == "*")
		{
			field.exists = true;
			JewelsController.Instance.lastIdAdded = jewelId;
			JewelsController.Instance.levelMap.jewels.Add(jewelId, Jewel.InitStandartJewel(0, false, false, true, false));
			field.SetJewelId(jewelId);
			return field;
		}
		if (symbol == "k" || symbol == "K")
		{
			field.exists = true;
			JewelsController.Instance.lastIdAdded = jewelId;
			JewelsController.Instance.levelMap.jewels.Add(jewelId, Jewel.InitAmuletJewel());
			field.SetJewelId(jewelId);
			return field;
		}
		// Unknown symbols log an error and return a cell with exists left false.
		Debug.LogError("[Field] [InitField] init error. Symbol [" + symbol + "] is not allowed");
		return field;
	}

	public Field Clone()
	{
		Field field = new Field();
		field.fManager = this.fManager;
		field.exists = this.exists;
		field.finisher = this.finisher;
		field.openTop = this.openTop;
		field.openBottom = this.openBottom;
		field.openLeft = this.openLeft;
		field.openRight = this.openRight;
		field.blocked = this.blocked;
		field.id = this.id;
		field.x = this.x;
		field.y = this.y;
		field.SetJewelId(this.JewelId());
		return field;
	}
}
