// Stand-in for UnityEngine.Collider: a touch target; a disabled collider gets no touches.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
