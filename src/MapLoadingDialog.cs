/// <summary>
/// Tells the player that the next part of the map is still downloading.
/// </summary>
public class MapLoadingDialog : DialogsParent
{
}
