// Stand-in for UnityEngine.Time: the simulated clock (fixed frames of 1/30 s, see Engine).
namespace UnityEngine
{
	public static class Time
	{
		public static float time
		{
			get { return (float)Engine.time; }
		}

		public static float deltaTime
		{
			get { return Engine.deltaTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)Engine.realtime; }
		}

		public static float timeScale
		{
			get { return Engine.timeScale; }
			set { Engine.timeScale = value; }
		}
	}
}
