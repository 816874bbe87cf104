// Stand-in game server: everything the server keeps, in memory: the users, the analytics records
// received and the clock.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class ServerState
	{
		public const string GameSecret = "GAME_SECRET_PLACEHOLDER";
		/// <summary>The key the billing stand-in signs a paid order with (stubs/Billing).</summary>
		public const string BillingKey = "billing-stand-in";

		public static readonly object Lock = new object();
		public static readonly Dictionary<string, User> MobileUsers = new Dictionary<string, User>();
		public static readonly Dictionary<string, User> FbUsers = new Dictionary<string, User>();
		public static readonly Dictionary<string, string> Devices = new Dictionary<string, string>();
		public static readonly List<JsonNode> Records = new List<JsonNode>();
		public static readonly List<JsonNode> OpenGraphPosts = new List<JsonNode>();
		public static TimeSpan ClockOffset;
		private static int nextMobileId = 1000;

		static ServerState()
		{
			Seed();
		}

		public static DateTime Now
		{
			get { return DateTime.UtcNow + ClockOffset; }
		}

		public static double Seconds
		{
			get { return (Now - DateTime.UnixEpoch).TotalSeconds; }
		}

		public static void Reset()
		{
			lock (Lock)
			{
				MobileUsers.Clear();
				FbUsers.Clear();
				Devices.Clear();
				Records.Clear();
				OpenGraphPosts.Clear();
				ClockOffset = TimeSpan.Zero;
				Seed();
			}
		}

		private static void Seed()
		{
			foreach (JsonNode f in GameData.Friends)
			{
				User u = FbUser(f["fbId"].ToString());
				JsonArray scores = (JsonArray)f["scores"];
				// The player stands at "level" (else one past its scores), its scores repeated on the levels behind.
				int level = f["level"] != null ? (int)f["level"] : scores.Count + 1;
				while (u.MaxLevel < level)
				{
					JsonNode s = scores[(u.MaxLevel - 1) % scores.Count];
					u.Scores[u.MaxLevel] = (int)s[0];
					u.Stars[u.MaxLevel] = (int)s[1];
					u.MaxLevel++;
				}
			}
		}

		public static string Md5(string s)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
		}

		public static User NewUser()
		{
			User u = new User();
			foreach (JsonNode b in GameData.Boosters)
			{
				u.Boosters[b["name"].ToString()] = (int)b["quantity"];
			}
			return u;
		}

		public static User MobileUserForDevice(string deviceId)
		{
			string id;
			if (Devices.TryGetValue(deviceId, out id))
			{
				return MobileUsers[id];
			}
			User u = NewUser();
			u.UserId = (++nextMobileId).ToString();
			MobileUsers[u.UserId] = u;
			Devices[deviceId] = u.UserId;
			return u;
		}

		public static User FbUser(string fbId)
		{
			User u;
			if (!FbUsers.TryGetValue(fbId, out u))
			{
				u = NewUser();
				u.UserId = fbId;
				u.FbId = fbId;
				FbUsers[fbId] = u;
			}
			return u;
		}
	}
}
