// Stand-in for NGUI's Localization: the current language (no localisation text is shipped).
public static class Localization
{
	public static string language { get; set; }
}
