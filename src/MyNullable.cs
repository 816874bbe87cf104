/// <summary>
/// Base of the game's plain data classes (levels, locations, gifts, friends, fields).
/// </summary>
public class MyNullable
{
}
