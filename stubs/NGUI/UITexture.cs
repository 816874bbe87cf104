// Stand-in for NGUI's UITexture: a widget showing a texture, its own or its material's.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
	public Shader shader;
	public bool allowCorrection;

	private Texture mTexture;

	public Texture mainTexture
	{
		get
		{
			if (mTexture != null)
			{
				return mTexture;
			}
			return material != null ? material.mainTexture : null;
		}
		set { mTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null)
		{
			width = tex.width;
			height = tex.height;
		}
	}
}
