// Stand-in for NGUI's UISprite: a widget showing a named sprite of an atlas (no atlas is shipped, so sizes stay as set).
public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
	public bool mAllowCorrection = true;
}
