// Stand-in for UnityEngine.Resources: text files under Resources (or GAME_RESOURCES_DIR);
// art the project does not ship comes back as blank placeholder objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// The map slices are bundled art in the game (its level backdrops are downloaded instead,
		// so Load gives null for them and the caller reads the disk).
		private const string BundledArt = "map_backgrounds/";
		private const int BundledArtWidth = 1400;
		private const int BundledArtHeight = 1050;

		private static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				return string.IsNullOrEmpty(dir) ? Engine.FindUp("Resources") : dir;
			}
		}

		private static string FindFile(string path)
		{
			string folder = Folder;
			if (folder == null)
			{
				return null;
			}
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
				{
					return file;
				}
			}
			return null;
		}

		public static Object Load(string path)
		{
			Object result;
			string file = FindFile(path);
			if (file != null)
			{
				TextAsset asset = new TextAsset();
				asset.text = File.ReadAllText(file);
				result = asset;
			}
			else if (path.StartsWith(BundledArt, StringComparison.Ordinal))
			{
				result = new Texture2D(BundledArtWidth, BundledArtHeight);
			}
			else
			{
				return null;
			}
			result.name = Path.GetFileName(path);
			return result;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object placeholder = typeof(T) == typeof(Texture2D) ? new Texture2D(8, 8) : (Object)Activator.CreateInstance(typeof(T), true);
			placeholder.name = Path.GetFileName(path);
			return (T)placeholder;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>(Engine.FindAll(type, true));
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				array.SetValue(found[i], i);
			}
			return (Object[])array;
		}
	}
}
