// Stand-in for UnityEngine.ScreenOrientation.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		AutoRotation = 5
	}
}
