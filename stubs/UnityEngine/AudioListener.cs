// Stand-in for UnityEngine.AudioListener (nothing is heard).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
