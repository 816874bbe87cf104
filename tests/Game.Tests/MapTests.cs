extern alias server;
using System;
using System.IO;
using System.Linq;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>World map and HUD (jobs M1, M2, H1-H4): a returning guest boots against the stand-in
	/// server into MapScene, built from the player's scene table.</summary>
	[Collection("Engine")]
	public class MapTests : IDisposable
	{
		private Srv.User user;

		public MapTests()
		{
			string url = Srv.Host.Start(0);
			Srv.ServerState.Reset();
			Environment.SetEnvironmentVariable("GAME_API_URL", url + "api/game/");
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "maptests-" + Guid.NewGuid().ToString("N")));
			Engine.Log = delegate(string text) { };
			Engine.Reset();
			user = Srv.ServerState.MobileUserForDevice(SystemInfo.deviceUniqueIdentifier);
			user.MaxLevel = 4;
			user.Stars[1] = 3;
			user.Stars[2] = 1;
			user.Scores[1] = 5000;
			user.Scores[2] = 3000;
			user.LastLoginDay = Srv.ServerState.Now.Date;
		}

		public void Dispose()
		{
			Engine.SceneBuilder = null;
			Engine.Reset();
			Srv.Host.Stop();
		}

		private MapBackgroundInit BootToMap()
		{
			SceneTable.Install();
			Application.LoadLevel("StartScene");
			Engine.Step();
			Assert.True(Engine.RunUntil(() => GameObject.Find("GuestButton") != null, 20));
			Assert.Null(PlayerInput.Tap("GuestButton"));
			Assert.True(Engine.RunUntil(() => GameController.Instance.mapBackground != null && GameController.Instance.mapBackground.inited, 30));
			Engine.Run(2f);
			return GameController.Instance.mapBackground;
		}

		private static bool Tap(Component c)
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

		private static bool Opened(string dialog)
		{
			return DialogsController.Instance.IsDialogOpened(dialog + "(Clone)");
		}

		[Fact]
		public void MapShowsTheLevelsUpToMaxLevelWithStarsAndScrollsToTheCurrentOne()
		{
			MapBackgroundInit map = BootToMap();

			Assert.Equal(new[] { 1, 2, 3, 4 }, map.iconsManagers.Keys.OrderBy(k => k).ToArray());
			Assert.Equal("stars_3", map.iconsManagers[1].starsSprite.spriteName);
			Assert.Equal("stars_1", map.iconsManagers[2].starsSprite.spriteName);
			Assert.False(map.iconsManagers[3].starsSprite.enabled);
			Assert.Equal("level_placeholder_normal", map.iconsManagers[3].iconSprite.spriteName);
			Assert.Equal("level_placeholder_active", map.iconsManagers[4].iconSprite.spriteName);
			Assert.Equal("4", map.iconsManagers[4].num.text);
			float iconOnScreen = map.iconsManagers[4].transform.localPosition.x + map.transform.localPosition.x;
			Assert.Equal(GameController.Instance.screenWidth * GameController.Instance.pixelSize * 0.5f, iconOnScreen, 1);
		}

		[Fact]
		public void ScrollingOntoASliceNotDownloadedShowsMapLoadingDialog()
		{
			MapBackgroundInit map = BootToMap();
			string slices = Path.Combine(Application.persistentDataPath, "MapBackgrounds", retinaProAtlasController.realDeviceName);
			foreach (string file in Directory.GetFiles(slices))
			{
				File.Delete(file);
			}

			map.transform.localPosition -= new Vector3(map.map_tex_width * 4f, 0f, 0f);
			Engine.Step();

			Assert.True(Opened("MapLoadingDialog"));
		}

		[Fact]
		public void TappingALevelOpensItsPrelevelDialogAndPlayStartsIt()
		{
			MapBackgroundInit map = BootToMap();

			Assert.True(Tap(map.iconsManagers[3]));
			Engine.Step();
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.True(Opened("LevelDialogPhone"));
			Assert.Equal("prelevel", dialog.mode);
			Assert.Equal("3", dialog.levelNumber.text);

			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 5));
			Assert.Equal(3, GameController.Instance.startLevel);
		}

		[Fact]
		public void APrelevelBoosterIsPaidInCoinsShownOnTheHudAndArmedForTheLevel()
		{
			user.Boosters["colorbox"] = 0;
			MapBackgroundInit map = BootToMap();
			GameController.Instance.boosters["colorbox"].level = 3;
			Tap(map.iconsManagers[3]);
			Engine.Step();
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.False(Tap(dialog.starBombBooster));

			Assert.True(Tap(dialog.colorBoxBooster));
			Engine.Run(0.5f);
			Assert.Equal("300", GameController.Instance.coinsButton.label.text);

			PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton");
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 5));
			Assert.Equal(300, user.Coins);
			Assert.Equal(300, UserController.Instance.Coins);
		}

		[Fact]
		public void CoinsShowTheBalanceATooltipOnALongPressAndTheShopOnATap()
		{
			BootToMap();
			CoinsButtonManager coins = GameController.Instance.coinsButton;
			Assert.Equal("500", coins.label.text);

			coins.gameObject.SendMessage("OnPress", true);
			Engine.Run(0.5f);
			Assert.True(coins.tooltip.panel.enabled);
			Assert.Equal("coin_icon", coins.tooltip.text.key);
			coins.gameObject.SendMessage("OnPress", false);
			coins.gameObject.SendMessage("OnClick");
			Assert.False(Opened("BuyCoinsDialog"));

			Assert.True(Tap(coins));
			Assert.True(Opened("BuyCoinsDialog"));
		}

		[Fact]
		public void LivesCountDownToTheNextLifeAndRefreshFromTheServer()
		{
			user.Lives = 3;
			user.NextLifeAt = Srv.ServerState.Seconds + 5;
			BootToMap();
			LivesManager lives = GameController.Instance.lives;
			Assert.Equal("3", lives.counter.text);
			Assert.Matches("^0:0[0-5]$", lives.timerCounterText.text);

			Srv.ServerState.ClockOffset = TimeSpan.FromSeconds(10);
			Engine.Run(6f);
			Assert.Equal("4", lives.counter.text);

			Assert.True(Tap(lives));
			Assert.True(Opened("BuyLivesDialog"));
		}

		[Fact]
		public void GiftsBadgeIsHiddenWithoutGiftsAndAGuestIsAskedToLogIn()
		{
			BootToMap();
			GiftsIconManager gifts = GameController.Instance.giftsIcon;
			Assert.Empty(GiftsController.Instance.gifts);
			Assert.False(gifts.num.gameObject.activeSelf);

			Assert.True(Tap(gifts));
			Assert.True(Opened("FBloginDialog"));
		}

		[Fact]
		public void FreeCoinsArePaidThroughTheServerWhenTheTimerRunsOut()
		{
			BootToMap();
			GameController.Instance.currentFreeCoinsTimer = 1f;
			Engine.Run(1.5f);
			Assert.True(Opened("FreeCoinsDialog"));

			Assert.Null(PlayerInput.Tap("DialogsPanel/FreeCoinsDialog(Clone)/OkButton"));
			Engine.Run(0.5f);
			Assert.Equal(500 + Config.free_coins_amount, user.Coins);
			Assert.Equal((500 + Config.free_coins_amount).ToString(), GameController.Instance.coinsButton.label.text);
		}

		[Fact]
		public void FreeCoinsTimerStopsAfterThreeMinutesIdle()
		{
			BootToMap();
			Engine.Run(181f);
			float stopped = GameController.Instance.currentFreeCoinsTimer;
			Engine.Run(5f);
			Assert.False(GameController.Instance.isFreeCoinsTimerActive);
			Assert.Equal(stopped, GameController.Instance.currentFreeCoinsTimer);
		}
	}
}
