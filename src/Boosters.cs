/// <summary>
/// Names booster kinds with explicit integer codes running from 0 to 9.
/// </summary>
public enum Boosters
{
    addmoves = 0,
    colorbox = 1,
    starbomb = 2,
    bomb = 3,
    steal = 4,
    swap = 5,
    breakice = 6,
    unlock = 7,
    extra_moves = 8,
    extra_moves_ingame = 9
}
