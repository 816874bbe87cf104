/// <summary>
/// Jewel kinds; standart and none share value 0, so they compare equal.
/// </summary>
public enum JewelTypes
{
    standart = 0,
    none = 0,
    amulet = 1,
    colorbox = 2
}
