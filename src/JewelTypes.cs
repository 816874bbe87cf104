/// <summary>
/// Values are explicit, so code that stores jewel types as numbers depends on them.
/// </summary>
public enum JewelTypes
{
    standart = 0,
    none = 0,
    amulet = 1,
    colorbox = 2
}
