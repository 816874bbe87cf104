using System;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	// The game builds Facebook picture addresses from a fixed outside host; tests point it at a closed local port.
	internal static class NoOutsideTraffic
	{
		[ModuleInitializer]
		internal static void PointFacebookGraphAtThisMachine()
		{
			Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", "https://127.0.0.1:1/graph/");
		}
	}
}
