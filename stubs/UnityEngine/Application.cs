// Stand-in for UnityEngine.Application: scene loads (at the end of the frame), the data folder, URLs.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static readonly string[] scenes = { "StartScene", "MapScene", "LevelScene", "PromoScene", "PromoNoLives" };
		internal static LogCallback logCallback;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(path))
				{
					// Unity returns a fixed per-platform folder; here it is GAME_DATA_DIR, or
					// run/data under the current folder.
					path = Path.Combine("run", "data");
				}
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string loadedLevelName
		{
			get { return Engine.loadedLevelName; }
		}

		public static int loadedLevel
		{
			get { return Engine.loadedLevel; }
		}

		internal static int SceneIndex(string name)
		{
			return Array.IndexOf(scenes, name);
		}

		public static void LoadLevel(string name)
		{
			Engine.QueueLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(name, true);
		}

		public static void OpenURL(string url)
		{
			// Only logged; no browser opens as in Unity.
			Engine.Log("[Application.OpenURL] " + url);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}
	}
}
