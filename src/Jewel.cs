using UnityEngine;

/// <summary>
/// One piece on the board. visualType is the colour (1..gems) of a plain jewel and the key-part
/// number (1..) of an amulet.
/// </summary>
public class Jewel
{
	public JewelManager jManager;
	public JewelTypes jewelType;
	public int visualType;
	public int fieldId = -1;
	public int locks;
	public bool frozen;
	public bool blocked;
	public bool bomb;
	public bool fiery;
	public bool isNew;
	public bool isUsed;

	public static Jewel InitStandartJewel(int locks = 0, bool bomb = false, bool fiery = false, bool frozen = false, bool blocked = false)
	{
		Jewel j = new Jewel();
		j.jewelType = JewelTypes.standart;
		j.visualType = GetColor(GameLevelController.Instance.gems);
		j.locks = locks;
		j.bomb = bomb;
		j.fiery = fiery;
		j.frozen = frozen;
		j.blocked = blocked;
		return j;
	}

	public static Jewel InitAmuletJewel()
	{
		Jewel j = new Jewel();
		j.jewelType = JewelTypes.amulet;
		j.visualType = JewelsController.Instance.levelMap.amulets.Count + 1;
		return j;
	}

	public static int GetColor(int gems)
	{
		return Random.Range(1, gems + 1);
	}

	public Jewel Clone()
	{
		return (Jewel)MemberwiseClone();
	}
}
