extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>Each test: the stand-in server started afresh in this process, a new device data folder, the
	/// engine reset with the player's scene table and its log kept; outside hosts point at a closed local port.</summary>
	[Collection("Engine")]
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		protected readonly string apiUrl;
		protected readonly List<string> log = new List<string>();
		/// <summary>The server's user of this device, a guest.</summary>
		protected readonly Srv.User guest;

		protected GameTest()
		{
			apiUrl = Srv.Host.Start(0) + "api/game/";
			Srv.ServerState.Reset();
			Environment.SetEnvironmentVariable("GAME_API_URL", apiUrl);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", "https://127.0.0.1:1/graph/");
			Environment.SetEnvironmentVariable("OG_POST_URL", "https://127.0.0.1:1/service_og_post.php/");
			Engine.Log = log.Add;
			Engine.Reset();
			SceneTable.Install();
			guest = Srv.ServerState.MobileUserForDevice(SystemInfo.deviceUniqueIdentifier);
		}

		public void Dispose()
		{
			BillingStore.SetPaying(false);
			Engine.Reset();
			Srv.Host.Stop();
			Environment.SetEnvironmentVariable("GAME_API_URL", null);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
			Environment.SetEnvironmentVariable("FACEBOOK_SETTINGS", null);
			if (Directory.Exists(dataDir))
			{
				Directory.Delete(dataDir, true);
			}
		}

		protected static bool Opened(string dialog)
		{
			return DialogsController.Instance.IsDialogOpened(dialog + "(Clone)");
		}

		/// <summary>A touch on the component's object as the player gives it: refused (false) when the object is
		/// inactive or its collider is off.</summary>
		protected static bool Tap(Component c)
		{
			Collider collider = c.GetComponent<Collider>();
			if (!c.gameObject.activeInHierarchy || (collider != null && !collider.enabled))
			{
				return false;
			}
			c.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			c.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			c.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		/// <summary>A copy of the Facebook stand-in's settings (stubs/Prime31/facebook.json), its picture by full path.</summary>
		protected static JsonNode FacebookSettings()
		{
			DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "stubs/Prime31/facebook.json")))
			{
				dir = dir.Parent;
			}
			string prime31 = Path.Combine(dir.FullName, "stubs/Prime31");
			JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(prime31, "facebook.json")));
			settings["picture"] = Path.Combine(prime31, (string)settings["picture"]);
			return settings;
		}

		/// <summary>Writes these settings to the test's folder and points FACEBOOK_SETTINGS at them.</summary>
		protected void UseFacebookSettings(JsonNode settings)
		{
			Directory.CreateDirectory(dataDir);
			string path = Path.Combine(dataDir, "facebook.json");
			File.WriteAllText(path, settings.ToJsonString());
			Environment.SetEnvironmentVariable("FACEBOOK_SETTINGS", path);
		}

		/// <summary>Starts the game and taps the start dialog's login choice.</summary>
		protected static void Boot(string loginButton = "GuestButton")
		{
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => GameObject.Find(loginButton) != null, 30));
			Assert.Null(PlayerInput.Tap(loginButton));
		}

		protected static MapBackgroundInit BootToMap(string loginButton = "GuestButton")
		{
			Boot(loginButton);
			return OnTheMap();
		}

		/// <summary>Waits until the map is built and its arrival has settled.</summary>
		protected static MapBackgroundInit OnTheMap()
		{
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null && GameController.Instance.mapBackground.inited, 60));
			Engine.Run(2f);
			return GameController.Instance.mapBackground;
		}

		/// <summary>The analytics records of that type the server has received.</summary>
		protected static List<JsonNode> Records(string type)
		{
			lock (Srv.ServerState.Lock)
			{
				return Srv.ServerState.Records.Where(r => (string)r["type"] == type).ToList();
			}
		}

		protected static LevelMap Board
		{
			get { return JewelsController.Instance.levelMap; }
		}

		/// <summary>Loads LevelScene on this level (the client's copy of it) and waits until it is playable.</summary>
		protected static void PlayLevel(Level level)
		{
			GameController.Instance.levels[level.id] = level;
			GameController.Instance.startLevel = level.id;
			GameController.Instance.LoadLevel("LevelScene");
			Engine.Run(0.5f);
			Assert.True(Engine.RunUntil(LevelReady, 30f));
		}

		protected static bool LevelReady()
		{
			return Application.loadedLevelName == "LevelScene" && GameObject.Find("GameLevelController") != null
				&& GameLevelController.Instance.inited && JewelsController.Instance.allowPlayerSwap;
		}
	}
}
