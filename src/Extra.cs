/// <summary>
/// A payment package (coins, cash or lives); price is in US cents, IdForStore is its store product id.
/// </summary>
public class Extra
{
	public int id;
	public string name;
	public string title;
	public string description;
	public int value;
	public float price;
	public string IdForStore;
}
