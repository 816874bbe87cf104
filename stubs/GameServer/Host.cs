// Stand-in game server: its endpoints, served on https://127.0.0.1:<port>/ with a self-signed
// certificate made at start. Tests start it in-process through Start.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Host
	{
		private static WebApplication app;

		public static string BaseUrl { get; private set; }

		public static string Start(int port)
		{
			Stop();
			X509Certificate2 cert = MakeCertificate();
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrelHttpsConfiguration();
			builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(cert)));
			app = builder.Build();
			app.Use(Log);
			app.MapGet("/api/game/", () => Results.Text("{\"status\":\"ok\"}", "application/json"));
			app.Map("/api/game/{**path}", JsonApi.Handle);
			app.MapPost("/amf", AmfGateway.Handle);
			app.MapPost("/analytics/getToken/", Analytics.GetToken);
			app.MapPost("/analytics/kinesis/", Analytics.PutRecord);
			app.MapPost("/service_og_post.php/{action}", Analytics.OpenGraphPost);
			app.MapGet("/assets/{part}/{kind}/{device}/{file}", Assets.Art);
			app.MapGet("/graph/{fid}/picture", () => Results.Bytes(Assets.Blank(128, 128), "image/png"));
			app.StartAsync().GetAwaiter().GetResult();
			BaseUrl = "https://127.0.0.1:" + new Uri(app.Urls.First()).Port + "/";
			return BaseUrl;
		}

		public static void WaitForShutdown()
		{
			app.WaitForShutdown();
			Stop();
		}

		public static void Stop()
		{
			if (app != null)
			{
				app.StopAsync().GetAwaiter().GetResult();
				((IDisposable)app).Dispose();
				app = null;
			}
		}

		/// <summary>One line on the console for each call answered: its method, path (or the call a handler
		/// named in Items["call"]) and status.</summary>
		private static async Task Log(HttpContext ctx, Func<Task> next)
		{
			await next();
			Console.WriteLine(ctx.Request.Method + " " + (ctx.Items["call"] ?? ctx.Request.Path.Value) + " " + ctx.Response.StatusCode);
		}

		private static X509Certificate2 MakeCertificate()
		{
			using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			{
				CertificateRequest req = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
				SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
				san.AddIpAddress(IPAddress.Loopback);
				san.AddDnsName("localhost");
				req.CertificateExtensions.Add(san.Build());
				using (X509Certificate2 cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
				}
			}
		}
	}
}
