// Stand-in for UnityEngine.TextureFormat.
namespace UnityEngine
{
	public enum TextureFormat
	{
		DXT1 = 10
	}
}
