// Stand-in for UnityEngine.Debug: log lines go to Engine.Log.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write("" + message, "", LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write("" + message, "Warning: ", LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("" + message, "Error: ", LogType.Error);
		}

		private static void Write(string text, string prefix, LogType type)
		{
			Engine.Log(prefix + text);
			if (Application.logCallback != null)
			{
				// Passes an empty stack trace, where Unity supplies one.
				Application.logCallback(text, "", type);
			}
		}
	}
}
