// Stand-in game server: the game's data (areas, levels, boosters, config, payment packages, the
// players who are already there to be friends), read from the JSON files under Data/ at start, and the
// Facebook stand-in's settings; the levels up to the last served are completed from the hand-made ones.
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class GameData
	{
		public static readonly JsonArray Areas = (JsonArray)Load("areas.json");
		/// <summary>The last level served; a level with no layout of its own in levels.json reuses the
		/// hand-made ones in turn (without a lesson's colours), and each ten levels make an area.</summary>
		public const int LastServed = 101;
		public static readonly JsonArray Levels = Served((JsonArray)Load("levels.json"));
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

		private static JsonArray Served(JsonArray made)
		{
			JsonArray all = new JsonArray();
			for (int n = 1; n <= LastServed; n++)
			{
				JsonObject own = Find(made, "number", n.ToString());
				JsonObject level = (JsonObject)(own ?? made[(n - 1) % made.Count]).DeepClone();
				if (own == null)
				{
					level.Remove("layout2");
				}
				level["number"] = n;
				level["area"] = (n + 9) / 10;
				all.Add(level);
			}
			return all;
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
	}
}
