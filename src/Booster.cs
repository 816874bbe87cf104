/// <summary>
/// A booster as the server lists it, with the user's stock.
/// </summary>
public class Booster
{
	public int id;
	public string name;
	public int coinsPrice;
	public int cashPrice;
	public int level;
	public bool canBeGift;
	public int userCount;
}
