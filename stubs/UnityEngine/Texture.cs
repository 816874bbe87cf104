// Stand-in for UnityEngine.Texture: an image of a known size (no pixels are kept).
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
}
