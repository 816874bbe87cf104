/// <summary>
/// Today's daily bonus state from the server: whether it is due and the run of consecutive days.
/// </summary>
public class DailyBonus
{
	public bool isBonus;
	public int consecutive;
	public int fr_bonus;
}
