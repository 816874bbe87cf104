// Stand-in game server: the game's data (areas, levels, boosters, config, payment packages, the
// players who are already there to be friends), read from the JSON files under Data/ at start, and the
// Facebook stand-in's settings.
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class GameData
	{
		public static readonly JsonArray Areas = (JsonArray)Load("areas.json");
		public static readonly JsonArray Levels = (JsonArray)Load("levels.json");
		public static readonly JsonArray Boosters = (JsonArray)Load("boosters.json");
		public static readonly JsonObject Config = (JsonObject)Load("config.json");
		public static readonly JsonArray Packages = (JsonArray)Load("packages.json");
		public static readonly JsonArray Friends = (JsonArray)Load("friends.json");
		/// <summary>The Facebook stand-in's own settings (stubs/Prime31/facebook.json).</summary>
		public static readonly JsonObject FacebookSettings = (JsonObject)Load("facebook.json");

		private static JsonNode Load(string name)
		{
			using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
			{
				return JsonNode.Parse(s);
			}
		}

		public static JsonObject Find(JsonArray list, string key, string value)
		{
			foreach (JsonNode n in list)
			{
				if (n[key].ToString() == value)
				{
					return (JsonObject)n;
				}
			}
			return null;
		}

		public static int LastLevel()
		{
			int last = 0;
			foreach (JsonNode n in Levels)
			{
				last = System.Math.Max(last, (int)n["number"]);
			}
			return last;
		}
	}
}
