extern alias server;
using System;
using System.Text.Json.Nodes;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>Boot and scenes (jobs B1-B6): StartScene from the player's scene table against the
	/// stand-in server.</summary>
	public class BootTests : GameTest
	{
		[Fact]
		public void NewGuestChoosesGuestAndIsTakenIntoLevelOne()
		{
			// The guest record is left as GameTest's constructor made it, and the asserts below
			// treat that as a first visit that goes to level 1.
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => Opened("GametypeDialog"), 20));
			// Taken while the start dialog is still up, so that its score can be read after the
			// tap, once loading is under way.
			LoaderCapsuleManager capsule = GameController.Instance.firstLoader.loadingCapsule;
			Assert.Null(PlayerInput.Tap("GuestButton"));
			Assert.False(Opened("GametypeDialog"));

			// loadLevelName is set as soon as the load is requested; the scene itself is only
			// checked as loaded further down.
			Assert.True(Engine.RunUntil(() => GameController.Instance.loadLevelName == "LevelScene", 20));
			Assert.Equal(100, capsule.currentScore);
			Assert.False(DialogsController.Instance.dialogs.firstLoader.activeInHierarchy);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.inited, 30));
			Assert.Equal(1, GameLevelController.Instance.levelId);
			// The client's user mirrors the server's guest record: same id, coins and lives.
			Assert.Equal(guest.UserId, UserController.Instance.mobileID);
			Assert.Equal(guest.Coins, UserController.Instance.Coins);
			Assert.Equal(guest.Lives, UserController.Instance.lives);
			Assert.NotNull(GameObject.Find("Controllers/GameController"));
		}

		[Fact]
		public void ReturningGuestIsTakenToTheMapWithTheLoaderShown()
		{
			// With a maximum level of 3 the boot goes to MapScene instead of a level, and it shows
			// the ordinary loader rather than the first-start one.
			guest.MaxLevel = 3;
			Boot();

			Assert.True(Engine.RunUntil(() => GameController.Instance.loadLevelName == "MapScene", 20));
			Assert.True(DialogsController.Instance.dialogs.loader.activeInHierarchy);
			Assert.False(DialogsController.Instance.dialogs.firstLoader.activeInHierarchy);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.mapBackground != null, 20));
			Assert.Equal(3, UserController.Instance.maxLevel);
			Assert.Equal("map", GameController.Instance.sceneName);
		}

		[Fact]
		public void WithoutTheServerTheConnectionDialogRetriesUntilTheBootSucceeds()
		{
			// Port 1 on the loopback address is closed, so the first call fails and the connection
			// dialog opens instead of the start dialog.
			Environment.SetEnvironmentVariable("GAME_API_URL", "https://127.0.0.1:1/api/game/");
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => Opened("ConnectionProblemDialog"), 20));
			Assert.False(Opened("GametypeDialog"));
			// A retry while the URL is still closed fails again and reopens the same dialog.
			Assert.Null(PlayerInput.Tap("RetryButton"));
			Assert.True(Engine.RunUntil(() => Opened("ConnectionProblemDialog"), 20));

			Environment.SetEnvironmentVariable("GAME_API_URL", apiUrl);
			Assert.Null(PlayerInput.Tap("RetryButton"));
			Assert.True(Engine.RunUntil(() => Opened("GametypeDialog"), 20));
			Assert.False(Opened("ConnectionProblemDialog"));
			Assert.Null(PlayerInput.Tap("GuestButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 30));
		}

		[Fact]
		public void AnUnansweredOrRefusedCallOnTheMapOpensTheConnectionDialogWhoseRetryRestartsTheBoot()
		{
			guest.MaxLevel = 2;
			BootToMap();
			// On the map, lives are refreshed through the AMF URL; with that URL on a closed port
			// the call goes unanswered.
			ServerController.Instance.serverAMFURL = "https://127.0.0.1:1/amf";
			ServerController.Instance.RefreshLives();
			Assert.True(Engine.RunUntil(() => Opened("ConnectionProblemDialog"), 20));
			Assert.Null(PlayerInput.Tap("RetryButton"));
			// Retry does not repeat the failed call but restarts the boot from StartScene.
			Assert.True(Engine.RunUntil(() => Opened("GametypeDialog"), 20));
			Assert.Equal("StartScene", Application.loadedLevelName);

			Assert.Null(PlayerInput.Tap("GuestButton"));
			OnTheMap();
			Assert.False(Opened("ConnectionProblemDialog"));
			// With the guest removed from the server's users, the call is answered but refused,
			// which opens the same dialog.
			Srv.ServerState.MobileUsers.Remove(guest.UserId);
			ServerController.Instance.RefreshLives();
			Assert.True(Engine.RunUntil(() => Opened("ConnectionProblemDialog"), 20));
		}

		[Fact]
		public void ALevelLeftOpenIsResumedAtBoot()
		{
			// A saved level id wins over the maximum level: the boot resumes level 2 instead of
			// going to the map.
			PlayerPrefs.SetInt("levelSaved", 2);
			guest.MaxLevel = 3;
			Boot();

			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.inited, 30));
			Assert.Equal(2, GameLevelController.Instance.levelId);
		}

		[Fact]
		public void TheSavedLanguageIsUsedElseEnglish()
		{
			Application.LoadLevel("StartScene");
			// One engine step after loading is enough for the language to be set.
			Engine.Step();
			Assert.Equal("English", Localization.language);

			Engine.Reset();
			// The saved code de maps to German.
			PlayerPrefs.SetString("language", "de");
			Application.LoadLevel("StartScene");
			Engine.Step();
			Assert.Equal("German", Localization.language);
		}

		[Fact]
		public void WithoutASavedLanguageTheFacebookLocaleIsTaken()
		{
			JsonNode settings = FacebookSettings();
			// No language is saved, so the Facebook locale de_DE decides it; after login it is
			// saved as de, and the id 100000 comes from these settings.
			settings["user"]["locale"] = "de_DE";
			UseFacebookSettings(settings);
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => Opened("GametypeDialog"), 20));
			Assert.Null(PlayerInput.Tap("FacebookButton"));

			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 30));
			Assert.Equal("German", Localization.language);
			Assert.Equal("de", PlayerPrefs.GetString("language"));
			Assert.Equal("100000", UserController.Instance.fbID);
		}

		[Fact]
		public void PauseSchedulesTheLivesNotificationAndResumeCancelsItAndRefreshesLives()
		{
			guest.MaxLevel = 2;
			guest.Lives = 2;
			// The next life is due 600 seconds after the server's current time, so the lives timer
			// is running when the game pauses.
			guest.NextLifeAt = Srv.ServerState.Seconds + 600;
			Boot();
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.lives != null, 30));
			Engine.Run(1f);
			GameController.Instance.currentFreeCoinsTimer = 42f;

			Engine.Pause(true);
			// Pausing sets the notification flag, stores the free coins timer as a whole number
			// and stops that timer.
			Assert.Equal(1, PlayerPrefs.GetInt("SetNotifications"));
			Assert.Equal(42, PlayerPrefs.GetInt("freeCoinsTimer"));
			Assert.False(GameController.Instance.isFreeCoinsTimerActive);

			// The server's lives and the local timer are changed while paused, so that resuming
			// can be seen to fetch the lives and restore the timer from PlayerPrefs.
			guest.Lives = 4;
			GameController.Instance.currentFreeCoinsTimer = 0f;
			Engine.Pause(false);
			Assert.Equal(0, PlayerPrefs.GetInt("SetNotifications"));
			Assert.Equal(42f, GameController.Instance.currentFreeCoinsTimer);
			Assert.True(Engine.RunUntil(() => UserController.Instance.lives == 4, 5));
			Assert.Equal("4", GameController.Instance.lives.counter.text);
		}
	}
}
