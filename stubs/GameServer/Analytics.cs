// Stand-in game server: the analytics endpoints, the token relay that hands out temporary keys and
// the stream's PutRecord, which keeps the decoded records it receives, and the open-graph posts.
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Analytics
	{
		internal static async Task OpenGraphPost(HttpContext ctx, string action)
		{
			IFormCollection form = await ctx.Request.ReadFormAsync();
			JsonObject post = new JsonObject { ["action"] = action };
			foreach (var field in form)
			{
				post[field.Key] = field.Value.ToString();
			}
			ctx.Items["call"] = ctx.Request.Path.Value + " " + post.ToJsonString();
			lock (ServerState.Lock)
			{
				ServerState.OpenGraphPosts.Add(post);
			}
		}

		internal static async Task GetToken(HttpContext ctx)
		{
			IFormCollection form = await ctx.Request.ReadFormAsync();
			string token = form["token"].ToString();
			string userId = form["userId"].ToString();
			if (token == "" || form["hash"].ToString() != ServerState.Md5(token + userId))
			{
				ctx.Response.StatusCode = 403;
				await ctx.Response.WriteAsJsonAsync(new JsonObject { ["error"] = "wrong hash" });
				return;
			}
			await ctx.Response.WriteAsJsonAsync(new JsonObject
			{
				["AccessKeyId"] = "AK" + Guid.NewGuid().ToString("N").Substring(0, 18).ToUpperInvariant(),
				["SecretAccessKey"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
				["SessionToken"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + token)),
				["Expiration"] = (long)ServerState.Seconds + 12 * 3600
			});
		}

		internal static async Task PutRecord(HttpContext ctx)
		{
			string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
			JsonArray records;
			try
			{
				records = (JsonArray)JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(JsonNode.Parse(body)["Data"].ToString())));
			}
			catch (Exception e)
			{
				ctx.Response.StatusCode = 400;
				await ctx.Response.WriteAsJsonAsync(new JsonObject { ["error"] = e.Message });
				return;
			}
			int count;
			ctx.Items["call"] = "/analytics/kinesis/";
			lock (ServerState.Lock)
			{
				foreach (JsonNode r in records)
				{
					ctx.Items["call"] += " " + r["type"];
					ServerState.Records.Add(r.DeepClone());
				}
				count = ServerState.Records.Count;
			}
			await ctx.Response.WriteAsJsonAsync(new JsonObject { ["SequenceNumber"] = count.ToString() });
		}
	}
}
