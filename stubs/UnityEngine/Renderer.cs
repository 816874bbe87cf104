// Stand-in for UnityEngine.Renderer: whether the object is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}
}
