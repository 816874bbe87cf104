using System;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	// The game builds Facebook picture and open-graph addresses from fixed outside hosts; tests point them at a
	// closed local port unless a test points them at the stand-in server.
	internal static class NoOutsideTraffic
	{
		[ModuleInitializer]
		internal static void PointFacebookGraphAtThisMachine()
		{
			Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", "https://127.0.0.1:1/graph/");
			Environment.SetEnvironmentVariable("OG_POST_URL", "https://127.0.0.1:1/service_og_post.php/");
		}
	}
}
