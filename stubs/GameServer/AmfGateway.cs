// Stand-in game server: the AMF remoting gateway. It reads the AMF0 request with the game's own Amf
// classes, finds the user by the "data" header, runs each body's Service.method and answers
// "/onResult", or "/onStatus" with a fault when the call is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Amf;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class AmfGateway
	{
		internal static async Task Handle(HttpContext ctx)
		{
			MemoryStream input = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(input);
			input.Position = 0;
			AmfMessage request;
			try
			{
				request = new AmfReader(input).ReadMessage();
			}
			catch (Exception)
			{
				ctx.Response.StatusCode = 400;
				return;
			}
			object header = null;
			foreach (AmfHeader h in request.Headers)
			{
				if (h.Name == "data")
				{
					header = h.Content;
				}
			}
			AmfMessage reply = new AmfMessage();
			List<string> calls = new List<string>();
			foreach (AmfBody body in request.Bodies)
			{
				calls.Add(body.Target);
				object result;
				string status = "/onResult";
				try
				{
					lock (ServerState.Lock)
					{
						result = GameServices.Call(Identify(header), body.Target, Arguments(body.Content));
					}
				}
				catch (Exception e)
				{
					Amf3Object fault = new Amf3Object();
					fault["code"] = "Server.Processing";
					fault["description"] = e.Message;
					result = fault;
					status = "/onStatus";
					calls[calls.Count - 1] += " (fault: " + e.Message + ")";
				}
				reply.Bodies.Add(new AmfBody(body.Response + status, "null", new Amf3Wrapper(result)));
			}
			ctx.Items["call"] = "/amf " + string.Join(", ", calls);
			MemoryStream output = new MemoryStream();
			new AmfWriter(output).WriteMessage(reply);
			ctx.Response.ContentType = "application/x-amf";
			await ctx.Response.Body.WriteAsync(output.ToArray());
		}

		private static List<object> Arguments(object content)
		{
			while (content is Amf3Wrapper)
			{
				content = ((Amf3Wrapper)content).Content;
			}
			List<object> args = content is Amf3Array ? ((Amf3Array)content).DenseArray : (List<object>)content;
			return args.ConvertAll(a => a is Amf3Wrapper ? ((Amf3Wrapper)a).Content : a);
		}

		private static User Identify(object header)
		{
			string mobileId = Resolver.Resolve(header, "mobileId") as string;
			string fbId = Resolver.Resolve(header, "fbId") as string;
			string id = mobileId ?? fbId;
			if (string.IsNullOrEmpty(id) || Resolver.Resolve(header, "password") as string != ServerState.Md5(id + ServerState.GameSecret))
			{
				throw new UnauthorizedAccessException("wrong user or password");
			}
			User u;
			if (!(mobileId != null ? ServerState.MobileUsers : ServerState.FbUsers).TryGetValue(id, out u))
			{
				throw new UnauthorizedAccessException("unknown user " + id);
			}
			return u;
		}
	}
}
