// Stand-in game server: the JSON API under /api/game/ (connectivity probe, user init, guest merge,
// payment verification), each call checked against the md5 hash the client sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
	public static class JsonApi
	{
		internal static async Task Handle(HttpContext ctx)
		{
			string[] seg = ((string)ctx.GetRouteValue("path")).Split('/');
			ctx.Items["call"] = "/api/game/" + seg[0];
			Dictionary<string, string> p = new Dictionary<string, string>();
			for (int i = 1; i + 1 < seg.Length; i += 2)
			{
				if (seg[i] == "receipt")
				{
					int end = seg.Length >= 2 && seg[seg.Length - 2] == "format" ? seg.Length - 2 : seg.Length;
					p["receipt"] = string.Join("/", seg, i + 1, end - i - 1);
					i = end - 2;
					continue;
				}
				p[seg[i]] = seg[i + 1];
			}
			if (ctx.Request.HasFormContentType)
			{
				IFormCollection form = await ctx.Request.ReadFormAsync();
				foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> f in form)
				{
					p[f.Key] = f.Value.ToString();
				}
			}
			int status;
			JsonObject answer;
			lock (ServerState.Lock)
			{
				answer = Answer(seg[0], p, out status);
			}
			ctx.Response.StatusCode = status;
			await ctx.Response.WriteAsJsonAsync(answer);
		}

		private static string Get(Dictionary<string, string> p, string key)
		{
			string v;
			return p.TryGetValue(key, out v) ? v : "";
		}

		private static JsonObject Answer(string method, Dictionary<string, string> p, out int status)
		{
			string uid = Get(p, "uid");
			string device = Get(p, "device_id");
			bool fb = p.ContainsKey("uid");
			string expected = ServerState.Md5(fb ? uid + Get(p, "token") + ServerState.GameSecret : device + ServerState.GameSecret);
			status = 200;
			if ((fb ? uid : device) == "" || Get(p, "hash") != expected)
			{
				status = 403;
				return new JsonObject { ["error"] = "wrong hash" };
			}
			switch (method)
			{
				case "initMobi":
					if (!fb)
					{
						return InitAnswer(ServerState.MobileUserForDevice(device));
					}
					break;
				case "init":
					if (fb)
					{
						return InitAnswer(WithFacebookLocale(ServerState.FbUser(uid)));
					}
					break;
				case "mobileFbMerge":
					if (fb)
					{
						return new JsonObject { ["userData"] = Merge(uid, device) };
					}
					break;
				case "verifyPayments":
				case "verifyAndroidPayments":
					if (fb)
					{
						return Verify(ServerState.FbUser(uid), p);
					}
					break;
				case "verifyMobilePayments":
				case "verifyAndroidMobilePayments":
					if (!fb)
					{
						return Verify(ServerState.MobileUserForDevice(device), p);
					}
					break;
			}
			status = 404;
			return new JsonObject { ["error"] = "unknown call" };
		}

		/// <summary>The user's locale as Facebook gives it: the Facebook stand-in's settings (the file
		/// FACEBOOK_SETTINGS names, else its own), when their user is this one.</summary>
		private static User WithFacebookLocale(User u)
		{
			string path = Environment.GetEnvironmentVariable("FACEBOOK_SETTINGS");
			JsonNode me = (string.IsNullOrEmpty(path) ? GameData.FacebookSettings : JsonNode.Parse(File.ReadAllText(path)))["user"];
			if ((string)me["id"] == u.FbId)
			{
				u.Locale = (string)me["locale"];
			}
			return u;
		}

		private static JsonObject InitAnswer(User u)
		{
			DateTime today = ServerState.Now.Date;
			int isBonus = 0;
			if (u.LastLoginDay != today)
			{
				u.Consecutive = u.LastLoginDay == today.AddDays(-1) ? u.Consecutive + 1 : 0;
				u.LastLoginDay = today;
				isBonus = 1;
			}
			string b = Host.BaseUrl;
			return new JsonObject
			{
				["userData"] = new JsonObject { ["userId"] = u.UserId, ["locale"] = u.Locale },
				["dailyBonus"] = new JsonObject { ["isBonus"] = isBonus, ["consecutive"] = u.Consecutive },
				["paymentPackages"] = GameData.Packages.DeepClone(),
				["gameServer"] = b + "amf",
				["assetPath"] = b + "assets/",
				["livesXpromoUrl"] = b + "xpromo"
			};
		}

		private static bool Merge(string fbId, string device)
		{
			string mobileId;
			if (!ServerState.Devices.TryGetValue(device, out mobileId))
			{
				return false;
			}
			User guest = ServerState.MobileUsers[mobileId];
			ServerState.Devices.Remove(device);
			ServerState.MobileUsers.Remove(mobileId);
			User fbUser;
			if (ServerState.FbUsers.TryGetValue(fbId, out fbUser))
			{
				fbUser.MergeFrom(guest);
			}
			else
			{
				guest.UserId = fbId;
				guest.FbId = fbId;
				ServerState.FbUsers[fbId] = guest;
			}
			return true;
		}

		private static JsonObject Verify(User u, Dictionary<string, string> p)
		{
			string json = Get(p, "json_sig");
			string package = Get(p, "package_id");
			string receipt = Get(p, "order_id") + "/" + package;
			JsonObject order = null;
			try
			{
				order = JsonNode.Parse(json) as JsonObject;
			}
			catch (JsonException)
			{
			}
			bool valid = order != null && GameData.Find(GameData.Packages, "id", package) != null
				&& Get(p, "signature") == ServerState.Md5(json + ServerState.BillingKey)
				&& order["orderId"]?.ToString() == Get(p, "order_id") && order["productId"]?.ToString() == StoreId(int.Parse(package))
				&& !u.Purchases.Contains(receipt);
			if (valid)
			{
				u.Purchases.Add(receipt);
				u.PaidPackages.Add(int.Parse(package));
			}
			return new JsonObject
			{
				["result"] = new JsonArray(new JsonObject { ["receipt"] = p.ContainsKey("receipt") ? p["receipt"] : receipt, ["valid"] = valid ? "1" : "0" })
			};
		}

		private static string StoreId(int package)
		{
			return (package < 7 || package == 15 ? "coins" : package < 11 || package == 16 ? "cash" : "lives") + package;
		}
	}
}
