// Stand-in for UnityEngine.AudioClip: a silent clip of a length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}
}
