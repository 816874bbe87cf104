// Stand-in for UnityEngine.SystemInfo: facts about the device the player runs on.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; }
		}

		/// <summary>A fresh id per data folder, kept in a file there, so a new folder is a new device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(path))
				{
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path).Trim();
			}
		}
	}
}
