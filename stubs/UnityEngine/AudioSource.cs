// Stand-in for UnityEngine.AudioSource: silent play-out that ends after the clip's length (real time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private float startedAt = -1f;
		private float pausedAfter = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		/// <summary>
		/// Not clamped here. Unity keeps volume between 0 and 1.
		/// </summary>
		public float volume { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || pausedAfter >= 0f || clip == null)
				{
					return false;
				}
				return loop || Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}

		public void Play()
		{
			startedAt = Time.realtimeSinceStartup - (pausedAfter >= 0f ? pausedAfter : 0f);
			pausedAfter = -1f;
		}

		public void Stop()
		{
			startedAt = -1f;
			pausedAfter = -1f;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				pausedAfter = Time.realtimeSinceStartup - startedAt;
			}
		}
	}
}
