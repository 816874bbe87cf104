// Stand-in for UnityEngine.PlayerPrefs: typed settings kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store store;

		/// <summary>
		/// Unity keeps prefs in a platform store and also writes them to disk on application quit;
		/// this stub keeps one JSON file and writes it only when Save is called.
		/// </summary>
		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Store Data
		{
			get
			{
				if (store == null)
				{
					Reload();
				}
				return store;
			}
		}

		internal static void Reload()
		{
			string path = FilePath;
			store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
		}

		private static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		public static bool HasKey(string key)
		{
			return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			int value;
			return Data.ints.TryGetValue(key, out value) ? value : 0;
		}

		public static float GetFloat(string key)
		{
			float value;
			return Data.floats.TryGetValue(key, out value) ? value : 0f;
		}

		public static string GetString(string key)
		{
			string value;
			return Data.strings.TryGetValue(key, out value) ? value : "";
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Data.floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.strings[key] = value;
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}
	}
}
