// Stand-in game server: the AMF services (InitService, UserService, LivesService, GiftsService,
// ItemsService, StoreService, FriendsService). Each method works on the user's state and answers
// in the shapes the client's handlers cast to.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Amf;

namespace GameServer
{
	public static class GameServices
	{
		public static object Call(User u, string target, List<object> args)
		{
			double now = ServerState.Seconds;
			u.UpdateLives(now);
			switch (target)
			{
				case "InitService.initGame":
					return Assoc("userData", UserData(u), "config", ToAmf(GameData.Config, true), "lives", Lives(u, now),
						"areas", Areas(u), "levels", ToAmf(GameData.Levels, false), "boosters", Boosters(u), "gifts", Gifts(u),
						"friends", Friends(u), "timestamp", now);
				case "InitService.getProfile":
					return Assoc("userData", UserData(u), "lives", Lives(u, now));
				case "UserService.saveUserData":
					return SaveLevel(u, (int)args[0], (int)args[1], (int)args[2], (bool)args[3], (int)args[4], (int)args[5]);
				case "UserService.buyValue":
					return Assoc("userData", UserData(u));
				case "UserService.unlockArea":
					Require(GameData.Find(GameData.Areas, "id", args[0].ToString()) != null, "no area " + args[0]);
					u.Areas.Add((int)args[0]);
					return Areas(u);
				case "LivesService.getLives":
					return Lives(u, now);
				case "LivesService.addLife":
					u.Lives = Math.Max(u.Lives, Math.Min(u.Lives + 1, u.LifeSlots));
					break;
				case "LivesService.removeLife":
					if (u.UnlimTimeLeft(now) == 0)
					{
						Require(u.Lives > 0, "no lives left");
						u.Lives--;
					}
					break;
				case "LivesService.refillLives":
					Spend(u, 14);
					u.Lives = Math.Max(u.Lives, u.LifeSlots);
					break;
				case "LivesService.addSlotAndRefill":
					Spend(u, 13);
					u.LifeSlots = Math.Min(u.LifeSlots + 1, User.MaxLifeSlots);
					u.Lives = Math.Max(u.Lives, u.LifeSlots);
					break;
				case "LivesService.addUnlimited":
					Require((int)args[0] == Value(11) || (int)args[0] == Value(12), "no package of " + args[0] + " s");
					Spend(u, (int)args[0] == Value(11) ? 11 : 12);
					u.UnlimitedUntil = Math.Max(u.UnlimitedUntil, now) + (int)args[0];
					u.Lives = Math.Max(u.Lives, u.LifeSlots);
					break;
				case "GiftsService.acceptGift":
					return AcceptGift(u, (string)args[0], now);
				case "ItemsService.loadBoosters":
					return Boosters(u);
				case "ItemsService.useItem":
					string item = BoosterName((string)args[0]);
					Require(u.Boosters.ContainsKey(item) && u.Boosters[item] > 0, "no " + item + " in stock");
					u.Boosters[item]--;
					return Assoc("name", item, "quantity", u.Boosters[item]);
				case "ItemsService.buyItem":
					JsonNode booster = GameData.Find(GameData.Boosters, "name", (string)args[0]);
					Require(booster != null, "no booster " + args[0]);
					Require(u.Coins >= (int)booster["coinsPrice"], "not enough coins");
					u.Coins -= (int)booster["coinsPrice"];
					return Assoc("coins", u.Coins);
				case "StoreService.addCoins":
					Require((int)args[0] > 0, "bad amount");
					u.Coins += (int)args[0];
					return Assoc("coins", u.Coins);
				case "StoreService.addCash":
					Require((int)args[0] > 0, "bad amount");
					u.Cash += (int)args[0];
					return Assoc("cash", u.Cash);
				case "StoreService.buyExtraCoins":
					u.Coins += Spend(u, PackageId((int)args[0], 1, 6, 15));
					return Assoc("coins", u.Coins);
				case "StoreService.buyExtraCash":
					u.Cash += Spend(u, PackageId((int)args[0], 7, 10, 16));
					return Assoc("cash", u.Cash);
				case "FriendsService.loadFriends":
					return Friends(u);
				default:
					throw new InvalidOperationException("unknown method " + target);
			}
			u.UpdateLives(now);
			return Assoc("lives", Lives(u, now));
		}

		private static void Require(bool ok, string refusal)
		{
			if (!ok)
			{
				throw new InvalidOperationException(refusal);
			}
		}

		private static Amf3Array Assoc(params object[] pairs)
		{
			Amf3Array a = new Amf3Array();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				a.Add((string)pairs[i], pairs[i + 1]);
			}
			return a;
		}

		private static string BoosterName(string label)
		{
			return label == "moves" ? "addmoves" : label == "destroy" ? "breakice" : label;
		}

		private static Amf3Object UserData(User u)
		{
			List<string> maps = new List<string>();
			foreach (int a in OpenAreas(u))
			{
				maps.Add(a.ToString());
			}
			Amf3Object o = new Amf3Object();
			o["userId"] = u.UserId;
			o["maxLevel"] = u.MaxLevel;
			o["coins"] = u.Coins;
			o["cash"] = u.Cash;
			o["overallScore"] = u.OverallScore();
			o["highScores"] = u.HighScores();
			o["maps"] = string.Join(",", maps);
			return o;
		}

		private static SortedSet<int> OpenAreas(User u)
		{
			SortedSet<int> open = new SortedSet<int>(u.Areas);
			JsonNode level = GameData.Find(GameData.Levels, "number", Math.Min(u.MaxLevel, GameData.LastServed).ToString());
			if (level != null)
			{
				open.Add((int)level["area"]);
			}
			return open;
		}

		private static Amf3Array Lives(User u, double now)
		{
			return Assoc("lives", u.Lives, "lifeSlots", u.LifeSlots, "lifeTimeDelta", User.LifeTimeDelta,
				"lifeTimeLeft", u.LifeTimeLeft(now), "freeLives", Math.Max(0, u.Lives - u.LifeSlots), "unlimTimeLeft", u.UnlimTimeLeft(now));
		}

		private static Amf3Array Areas(User u)
		{
			SortedSet<int> open = OpenAreas(u);
			Amf3Array list = (Amf3Array)ToAmf(GameData.Areas, false);
			foreach (Amf3Object a in list.DenseArray)
			{
				a["isOpen"] = open.Contains((int)a["id"]);
			}
			return list;
		}

		private static Amf3Array Boosters(User u)
		{
			Amf3Array list = (Amf3Array)ToAmf(GameData.Boosters, false);
			foreach (Amf3Object b in list.DenseArray)
			{
				int stock;
				u.Boosters.TryGetValue((string)b["name"], out stock);
				b["quantity"] = stock;
			}
			return list;
		}

		private static Amf3Array Gifts(User u)
		{
			Amf3Array list = new Amf3Array();
			foreach (KeyValuePair<string, double> g in u.Gifts)
			{
				Amf3Object o = new Amf3Object();
				o["label"] = g.Key;
				o["timestamp"] = g.Value;
				list.DenseArray.Add(o);
			}
			return list;
		}

		private static Amf3Array Friends(User u)
		{
			Amf3Array list = new Amf3Array();
			if (u.FbId == null)
			{
				return list;
			}
			foreach (User f in ServerState.FbUsers.Values)
			{
				if (f != u)
				{
					Amf3Object o = new Amf3Object();
					o["userId"] = f.FbId;
					o["maxLevel"] = f.MaxLevel;
					o["overallScore"] = f.OverallScore();
					o["highScores"] = f.HighScores();
					list.DenseArray.Add(o);
				}
			}
			return list;
		}

		private static Amf3Array SaveLevel(User u, int level, int score, int stars, bool cleared, int coinsDiff, int cashDiff)
		{
			Require(GameData.Find(GameData.Levels, "number", level.ToString()) != null && level <= u.MaxLevel, "level " + level + " not open");
			Require(u.Coins + coinsDiff >= 0 && u.Cash + cashDiff >= 0, "not enough coins or cash");
			u.Coins += coinsDiff;
			u.Cash += cashDiff;
			int advanced = 0;
			if (cleared)
			{
				int best;
				u.Scores[level] = u.Scores.TryGetValue(level, out best) ? Math.Max(best, score) : score;
				u.Stars[level] = Math.Max(u.Stars.TryGetValue(level, out best) ? best : 0, Math.Clamp(stars, 0, 3));
				if (level == u.MaxLevel && level < GameData.LastServed)
				{
					u.MaxLevel++;
					advanced = 1;
				}
			}
			return Assoc("coins", u.Coins, "hasAdvancedLevel", advanced);
		}

		private static Amf3Array AcceptGift(User u, string label, double now)
		{
			label = label == "life" ? "lives" : label;
			string booster = BoosterName(label);
			Require(label == "lives" || u.Boosters.ContainsKey(booster), "no gift " + label);
			double last;
			int limit = (int)GameData.Config[label == "lives" ? "livesTimeLimit" : "boosterTimeLimit"];
			bool accepted = !u.Gifts.TryGetValue(label, out last) || now - last >= limit;
			if (accepted)
			{
				u.Gifts[label] = now;
				if (label == "lives")
				{
					u.Lives++;
				}
				else
				{
					u.Boosters[booster] = Math.Min(u.Boosters[booster] + 1, Math.Max(u.Boosters[booster], (int)GameData.Config["boostersLimit"]));
				}
			}
			return Assoc("accepted", accepted, "label", label);
		}

		private static int PackageId(int id, int first, int last, int extra)
		{
			Require((id >= first && id <= last) || id == extra, "package " + id + " is not for sale here");
			return id;
		}

		private static int Spend(User u, int id)
		{
			Require(u.PaidPackages.Remove(id), "package " + id + " is not paid");
			return Value(id);
		}

		private static int Value(int id)
		{
			return int.Parse(GameData.Find(GameData.Packages, "id", id.ToString())["currency"].ToString());
		}

		private static object ToAmf(JsonNode n, bool assoc)
		{
			if (n is JsonArray)
			{
				Amf3Array a = new Amf3Array();
				foreach (JsonNode e in (JsonArray)n)
				{
					a.DenseArray.Add(ToAmf(e, false));
				}
				return a;
			}
			if (n is JsonObject)
			{
				Amf3Array a = new Amf3Array();
				Amf3Object o = new Amf3Object();
				foreach (KeyValuePair<string, JsonNode> p in (JsonObject)n)
				{
					if (assoc)
					{
						a.Add(p.Key, ToAmf(p.Value, true));
					}
					else
					{
						o[p.Key] = ToAmf(p.Value, false);
					}
				}
				return assoc ? (object)a : o;
			}
			JsonValue v = (JsonValue)n;
			switch (v.GetValueKind())
			{
				case JsonValueKind.String:
					return v.ToString().Replace("{base}", Host.BaseUrl).Replace("{host}", new Uri(Host.BaseUrl).Authority);
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			int i;
			return v.TryGetValue(out i) ? (object)i : (double)v;
		}
	}
}
