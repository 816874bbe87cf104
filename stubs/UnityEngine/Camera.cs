// Stand-in for UnityEngine.Camera (nothing is rendered).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
