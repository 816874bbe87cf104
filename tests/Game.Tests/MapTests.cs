/*
 * Drives the map scene end to end: each test seeds the server's guest record, calls BootToMap to
 * start the client against that server, then taps, drags or runs the engine and checks scene
 * objects, the guest record, PlayerPrefs and the server's Records. xUnit runs the constructor
 * before each test, so every test starts from the same guest: level 4 reached, stars and scores on
 * levels 1 and 2, and a login day of today. Tests change guest fields before BootToMap so the
 * booted client sees them; changes to GameController made after boot act on the running scene
 * only.
 */
extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>World map, HUD and settings (jobs M1, M2, M4, H1-H4, X1-X4): a returning guest boots against the
	/// stand-in server into MapScene, built from the player's scene table.</summary>
	public class MapTests : GameTest
	{
		/// <summary>
		/// Levels 3 and 4 get no stars or scores, so level 3 counts as reached but unplayed and
		/// level 4 as the current level.
		/// </summary>
		public MapTests()
		{
			guest.MaxLevel = 4;
			guest.Stars[1] = 3;
			guest.Stars[2] = 1;
			guest.Scores[1] = 5000;
			guest.Scores[2] = 3000;
			// A last login of the server's today keeps the daily bonus from opening at boot;
			// ShopTests moves this a day back to get the bonus.
			guest.LastLoginDay = Srv.ServerState.Now.Date;
		}

		[Fact]
		public void MapShowsTheLevelsUpToMaxLevelWithStarsAndTheCurrentOneOnScreen()
		{
			MapBackgroundInit map = BootToMap();

			// Icons exist for exactly 1 through MaxLevel; keys are sorted because dictionary order
			// is not defined.
			Assert.Equal(new[] { 1, 2, 3, 4 }, map.iconsManagers.Keys.OrderBy(k => k).ToArray());
			Assert.Equal("stars_3", map.iconsManagers[1].starsSprite.spriteName);
			Assert.Equal("stars_1", map.iconsManagers[2].starsSprite.spriteName);
			// Level 3 has no stars, so its star sprite is off and it shows the normal placeholder,
			// while level 4, the MaxLevel, shows the active one.
			Assert.False(map.iconsManagers[3].starsSprite.enabled);
			Assert.Equal("level_placeholder_normal", map.iconsManagers[3].iconSprite.spriteName);
			Assert.Equal("level_placeholder_active", map.iconsManagers[4].iconSprite.spriteName);
			Assert.Equal("4", map.iconsManagers[4].num.text);
			// An icon's screen x is its local x plus the map's scroll offset; it must land between
			// 0 and Screen.width.
			float iconOnScreen = map.iconsManagers[4].transform.localPosition.x + map.transform.localPosition.x;
			Assert.InRange(iconOnScreen, 0f, Screen.width);
		}

		[Fact]
		public void PastLevelTwentyEachBlockOfTwentyLevelsIsShownOnItsOwnSliceAndTheMapCentresTheCurrentLevel()
		{
			// With MaxLevel 26, icons 21 to 26 sit under the second levels area.
			guest.MaxLevel = 26;
			MapBackgroundInit map = BootToMap();

			LevelIconManager first = map.iconsManagers[1];
			LevelIconManager next = map.iconsManagers[21];
			Assert.Same(map.levelsAreas[1].transform, next.transform.parent);
			// Level 21 is exactly one map texture width right of level 1 and at the same height,
			// so each block of twenty repeats one layout shifted by map_tex_width.
			Assert.Equal(map.map_tex_width, next.transform.localPosition.x - first.transform.localPosition.x, 1);
			Assert.Equal(first.transform.localPosition.y, next.transform.localPosition.y, 1);
			Assert.All(Enumerable.Range(1, 26), n => Assert.True(map.iconsManagers[n].gameObject.activeInHierarchy));
			// Level 26's icon plus the map offset equals half the screen width to one decimal
			// place, so the map is centred on MaxLevel.
			Assert.Equal(Screen.width * 0.5f, map.iconsManagers[26].transform.localPosition.x + map.transform.localPosition.x, 1);
		}

		[Fact]
		public void ScrollingLoadsTheDownloadedSlicesFromDisk()
		{
			MapBackgroundInit map = BootToMap();
			// Slice 6 has no texture at boot although map_6.jpg is already on disk under
			// persistentDataPath/MapBackgrounds/<realDeviceName>, so slices are loaded only when
			// needed.
			UITexture slice = GameObject.Find("Background6").GetComponent<UITexture>();
			Assert.Null(slice.mainTexture);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "MapBackgrounds", retinaProAtlasController.realDeviceName, "map_6.jpg")));

			// Moving the map left by four texture widths brings slice 6 into view; one engine step
			// must load it from disk without the loading dialog.
			map.transform.localPosition -= new Vector3(map.map_tex_width * 4f, 0f, 0f);
			Engine.Step();

			Assert.NotNull(slice.mainTexture);
			Assert.True(slice.enabled);
			Assert.False(Opened("MapLoadingDialog"));
		}

		[Fact]
		public void ScrollingOntoASliceNotDownloadedShowsMapLoadingDialog()
		{
			MapBackgroundInit map = BootToMap();
			string slices = Path.Combine(Application.persistentDataPath, "MapBackgrounds", retinaProAtlasController.realDeviceName);
			// Deleting every file in the device's slice folder makes the same four-width scroll
			// find nothing on disk.
			foreach (string file in Directory.GetFiles(slices))
			{
				File.Delete(file);
			}

			map.transform.localPosition -= new Vector3(map.map_tex_width * 4f, 0f, 0f);
			Engine.Step();

			Assert.True(Opened("MapLoadingDialog"));
		}

		[Fact]
		public void DraggingAcrossTheMapFreesTheSlicesLeftFarBehind()
		{
			MapBackgroundInit map = BootToMap();
			Engine.Run(3f);
			// Thirty drags of half a texture width each, with half a second of engine time after
			// each, scroll the map about fifteen widths.
			for (int i = 0; i < 30; i++)
			{
				Assert.Null(PlayerInput.Drag("Map", -map.map_tex_width * 0.5f, 0f));
				Engine.Run(0.5f);
			}

			// Background n is at index n-1, so the checks below read slices 17, 10, 3 to 8 and 1.
			UITexture[] slices = Enumerable.Range(1, 90).Select(n => GameObject.Find("Map/mapBackgroundHolder/Background" + n).GetComponent<UITexture>()).ToArray();
			Assert.NotNull(slices[16].mainTexture);
			Assert.False(slices[9].enabled);
			// Skip(2).Take(6) covers Background3 to Background8, which must have been unloaded,
			// while slice 17 near the view is loaded and Background1 keeps its texture.
			Assert.All(slices.Skip(2).Take(6), t => Assert.Null(t.mainTexture));
			Assert.NotNull(slices[0].mainTexture);
		}

		[Fact]
		public void TappingALevelOpensItsPrelevelDialogAndPlayStartsIt()
		{
			MapBackgroundInit map = BootToMap();

			// Tap on a component returns a bool that is asserted true where the control should
			// respond and false where it is locked, as with starBombBooster below.
			Assert.True(Tap(map.iconsManagers[3]));
			Engine.Step();
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.True(Opened("LevelDialogPhone"));
			Assert.Equal("prelevel", dialog.mode);
			Assert.Equal("3", dialog.levelNumber.text);

			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton"));
			// RunUntil must see the condition hold within its limit, here the switch to LevelScene
			// after Play.
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 5));
			Assert.Equal(3, GameController.Instance.startLevel);
		}

		[Fact]
		public void APrelevelBoosterIsPaidInCoinsShownOnTheHudArmedForTheLevelAndRecordedWithItsStart()
		{
			// The guest owns no colorbox, and after boot the booster's unlock level is lowered to
			// 3, so the level 3 dialog offers it for coins while star bomb stays locked.
			guest.Boosters["colorbox"] = 0;
			MapBackgroundInit map = BootToMap();
			GameController.Instance.boosters["colorbox"].level = 3;
			Assert.True(Tap(map.iconsManagers[3]));
			Engine.Step();
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.False(Tap(dialog.starBombBooster));

			Assert.True(Tap(dialog.colorBoxBooster));
			Engine.Run(0.5f);
			// 500 starting coins minus the 200 charge recorded in the helper record below leaves
			// 300 on the HUD.
			Assert.Equal("300", GameController.Instance.coinsButton.label.text);

			PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton");
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene", 5));
			// Once LevelScene is loaded, the server's guest record and UserController both hold
			// 300.
			Assert.Equal(300, guest.Coins);
			Assert.Equal(300, UserController.Instance.Coins);
			Assert.True(Engine.RunUntil(() => GameLevelController.Instance.inited, 10));
			Engine.Run(4f);
			// A field id other than -1 means a colour box was put on the board, so the bought
			// booster reached the level.
			Assert.NotEqual(-1, JewelsController.Instance.levelMap.GetFieldIdWithColorBox());
			// One attempts record for level 3 and one helper record for colorbox with cost 200 and
			// afterPurchase false are expected.
			Assert.Equal(3, (int)Assert.Single(Records("attempts"))["level_id"]);
			JsonNode helper = Assert.Single(Records("helper"));
			Assert.Equal("colorbox", (string)helper["helper_id"]);
			Assert.Equal(200, (int)helper["currencyCost"]);
			Assert.False((bool)helper["afterPurchase"]);
			Assert.Equal(3, (int)helper["level_id"]);
		}

		[Fact]
		public void BackOnTheMapAfterALevelTheLevelDialogShowsTheResult()
		{
			BootToMap();
			GameController gc = GameController.Instance;
			// The levelFinished fields plus reloading MapScene act as a return from a won level 3
			// with 2 stars and 2500 points, which makes the map open the level dialog in result
			// mode.
			gc.levelFinished = 3;
			gc.levelFinishedStatus = "success";
			gc.levelFinishedStars = 2;
			gc.levelFinishedPoints = 2500;
			gc.LoadLevel("MapScene");
			Assert.True(Engine.RunUntil(() => Opened("LevelDialogPhone"), 10));

			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.Equal("3", dialog.levelNumber.text);
			Assert.False(dialog.prelevelPanel.activeSelf);
			Assert.True(dialog.characters_win.enabled);
			Assert.Equal("checkbox_mark", dialog.results.starsCheckpoint.spriteName);
			Assert.Equal(new[] { "2500" }, dialog.results.scores.values);
		}

		[Fact]
		public void AWonLevelShowsItsStarsAndTheNextLevelIsTheCurrentOne()
		{
			guest.MaxLevel = 6;
			BootToMap();
			Level level = GameController.Instance.GetLevel(6);
			// Level 6 is rewritten as a 5x5 board with star thresholds 100, 200 and 300; dragging
			// the piece at (2,2) right must win it with three stars.
			level.stars = new int[] { 100, 200, 300 };
			level.layout = "o o o o o,o o o o o,o o o o o,o o o o o,o o k o o";
			level.layoutTutor = "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 k 5 1";
			PlayLevel(level);
			Assert.Null(PlayerInput.Drag("Jewel" + Board.GetFieldByCoordinates(2, 2).JewelId(), 10f, 0f));

			MapBackgroundInit map = OnTheMap();
			Assert.Equal("stars_3", map.iconsManagers[6].starsSprite.spriteName);
			Assert.Equal("level_placeholder_active", map.iconsManagers[7].iconSprite.spriteName);
		}

		[Fact]
		public void CoinsShowTheBalanceATooltipOnALongPressAndTheShopOnATap()
		{
			BootToMap();
			CoinsButtonManager coins = GameController.Instance.coinsButton;
			// 500 is the starting coin balance these tests expect for a guest.
			Assert.Equal("500", coins.label.text);

			// OnPress true followed by half a second acts as a long press and shows the tooltip;
			// the OnPress false and OnClick that end it must not open the shop, while a plain Tap
			// does.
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
			guest.Lives = 3;
			// The next life is due five seconds after boot, so the timer reads 0:00 to 0:05.
			guest.NextLifeAt = Srv.ServerState.Seconds + 5;
			BootToMap();
			LivesManager lives = GameController.Instance.lives;
			Assert.Equal("3", lives.counter.text);
			Assert.Matches("^0:0[0-5]$", lives.timerCounterText.text);

			// Moving the server clock ten seconds on and running six seconds of engine time must
			// bring the counter from 3 to 4.
			Srv.ServerState.ClockOffset = TimeSpan.FromSeconds(10);
			Engine.Run(6f);
			Assert.Equal("4", lives.counter.text);

			Assert.True(Tap(lives));
			Assert.True(Opened("BuyLivesDialog"));
		}

		[Fact]
		public void UnlimitedLivesShowTheTimeLeft()
		{
			// 3725 s is 1 h 2 min 5 s, so the label reads 1:02:xx, or 1:01:xx if boot took a few
			// seconds; after 70 s more it must read 1:01 or 1:00.
			guest.UnlimitedUntil = Srv.ServerState.Seconds + 3725;
			BootToMap();
			LivesManager lives = GameController.Instance.lives;

			Assert.Equal("text_timeLeft", lives.unlimLocalize.key);
			Assert.Matches("^1:0[12]:[0-5][0-9]$", lives.unlimLocalize.values[0]);
			Engine.Run(70f);
			Assert.Matches("^1:0[01]:[0-5][0-9]$", lives.unlimLocalize.values[0]);
		}

		[Fact]
		public void GiftsBadgeIsHiddenWithoutGiftsAndAGuestIsAskedToLogIn()
		{
			BootToMap();
			GiftsIconManager gifts = GameController.Instance.giftsIcon;
			// A guest has no gifts, so the badge count is hidden, and tapping the icon asks for a
			// Facebook login.
			Assert.Empty(GiftsController.Instance.gifts);
			Assert.False(gifts.num.gameObject.activeSelf);

			Assert.True(Tap(gifts));
			Assert.True(Opened("FBloginDialog"));
		}

		[Fact]
		public void FreeCoinsArePaidThroughTheServerAndRecordedWhenTheTimerRunsOut()
		{
			BootToMap();
			// Setting the timer to 1 s and running 1.5 s makes it expire; below
			// free_coins_levels_panel the payout waits for Collect in FreeCoinsDialog.
			GameController.Instance.currentFreeCoinsTimer = 1f;
			Engine.Run(1.5f);
			Assert.True(Opened("FreeCoinsDialog"));

			Assert.Null(PlayerInput.Tap("DialogsPanel/FreeCoinsDialog(Clone)/CollectButton"));
			Engine.Run(0.5f);
			// Collect credits free_coins_amount on the server and the HUD and writes one
			// free_coin_award record.
			Assert.Equal(500 + Config.free_coins_amount, guest.Coins);
			Assert.Equal((500 + Config.free_coins_amount).ToString(), GameController.Instance.coinsButton.label.text);
			Assert.Equal(Config.free_coins_amount, (int)Assert.Single(Records("free_coin_award"))["currencyAward"]);
		}

		[Fact]
		public void FromTheThresholdLevelFreeCoinsFlyInWithoutAPopup()
		{
			// At MaxLevel equal to free_coins_levels_panel the same expiry credits the coins
			// directly and opens no dialog.
			guest.MaxLevel = Config.free_coins_levels_panel;
			BootToMap();
			int coins = guest.Coins;
			GameController.Instance.currentFreeCoinsTimer = 1f;
			Engine.Run(2f);

			Assert.False(Opened("FreeCoinsDialog"));
			Assert.Equal(coins + Config.free_coins_amount, guest.Coins);
		}

		[Fact]
		public void FreeCoinsTimerStopsAfterThreeMinutesIdle()
		{
			BootToMap();
			// After 181 s with no input the timer is inactive, and its value must not change over
			// five more seconds.
			Engine.Run(181f);
			float stopped = GameController.Instance.currentFreeCoinsTimer;
			Engine.Run(5f);
			Assert.False(GameController.Instance.isFreeCoinsTimerActive);
			Assert.Equal(stopped, GameController.Instance.currentFreeCoinsTimer);
		}

		[Fact]
		public void TheCampLightsOneItemPerTenLevelsNamesATappedItemAndTheStoryOpens()
		{
			// MaxLevel 25 lights the first two camp items at alpha 1 and dims the next ones to
			// 0.5, one item per ten levels.
			guest.MaxLevel = 25;
			BootToMap();
			Assert.Null(PlayerInput.Tap("CampButton"));
			CampManager camp = GameObject.Find("Camp").GetComponent<CampManager>();
			// While the camp is open the map background is inactive.
			Assert.False(GameController.Instance.mapBackground.gameObject.activeSelf);
			Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, camp.items.Take(4).Select(i => i.sprite.alpha).ToArray());

			Assert.Null(PlayerInput.Tap("Camp/Item2"));
			Assert.Equal("item_2_name", camp.tooltip.text.key);
			Assert.True(camp.tooltip.panel.enabled);

			Assert.Null(PlayerInput.Tap("StoryButton"));
			Assert.NotNull(GameObject.Find("Story"));
			// A tap on the story itself removes the Story object.
			Assert.Null(PlayerInput.Tap("Story"));
			Assert.Null(GameObject.Find("Story"));
		}

		[Fact]
		public void TheCampsCloseButtonTakesThePlayerBackToTheMap()
		{
			BootToMap();
			Assert.Null(PlayerInput.Tap("CampButton"));
			Assert.Null(PlayerInput.Tap("Camp/CloseButton"));
			Assert.True(GameController.Instance.mapBackground.gameObject.activeInHierarchy);
			// Closing the camp reactivates the map and destroys the Camp object.
			Assert.Null(GameObject.Find("Camp"));
		}

		[Fact]
		public void TheTrophiesButtonShowsItsTooltipOnALongPressAndOnATapTheDialogThatPagesBySwipe()
		{
			BootToMap();
			GameObject button = GameObject.Find("TrophiesButton");
			CampStoryTrophiesTooltips tooltips = GameObject.Find("CampTooltips").GetComponent<CampStoryTrophiesTooltips>();
			// The same long-press and click pattern as the coins button: a held press shows the
			// tooltip and its release must not open TrophiesDialog.
			button.SendMessage("OnPress", true);
			Engine.Run(0.5f);
			Assert.True(tooltips.tooltip.panel.enabled);
			button.SendMessage("OnPress", false);
			button.SendMessage("OnClick");
			Assert.False(Opened("TrophiesDialog"));

			Assert.Null(PlayerInput.Tap("TrophiesButton"));
			Engine.Run(1f);
			TrophiesDialog trophies = DialogsController.Instance.GetDialog("TrophiesDialog") as TrophiesDialog;
			Assert.Equal(1, trophies.currentScreen);

			// A 200-unit drag left on the first holder moves the dialog from screen 1 to screen 2.
			Assert.Null(PlayerInput.Drag("DialogsPanel/TrophiesDialog(Clone)/Holder1", -200f, 0f));
			Assert.Equal(2, trophies.currentScreen);
			Assert.Equal("trophy_9_pre", trophies.holders[0].backgroundDescription.key);
		}

		[Fact]
		public void SettingsChangeTheLanguageAndSwitchSoundOff()
		{
			BootToMap();
			Assert.Null(PlayerInput.Tap("SettingsButton"));
			// LanguageButton opens SettingsDialogNew, which holds the language, sound and music
			// controls used here and below.
			Assert.Null(PlayerInput.Tap("LanguageButton"));
			Assert.True(Opened("SettingsDialogNew"));

			Assert.Null(PlayerInput.Tap("LangDe"));
			Assert.Null(PlayerInput.Tap("SoundButton"));
			// Choosing German sets Localization.language, stores de under language in PlayerPrefs
			// and swaps the flag material; SoundButton stores sound as 0.
			Assert.Equal("German", Localization.language);
			Assert.Equal("de", PlayerPrefs.GetString("language"));
			Assert.Equal("German", ((LanguageButtonManager)Resources.FindObjectsOfTypeAll(typeof(LanguageButtonManager))[0]).flag.material.name);
			Assert.Equal(0, PlayerPrefs.GetInt("sound"));
		}

		[Fact]
		public void ContactUsOpensTheMailComposerWithTheGuestsDetails()
		{
			BootToMap();
			Assert.Null(PlayerInput.Tap("SettingsButton"));
			Assert.Null(PlayerInput.Tap("ContactUsButton"));
			// The mail call is written to the test log; it must address SUPPORT_EMAIL and name the
			// guest by mobile ID.
			Assert.Contains(log, l => l.StartsWith("[EtceteraAndroid] e-mail to " + Config.SUPPORT_EMAIL)
				&& l.Contains("Guest (" + UserController.Instance.mobileID + ")"));
		}

		[Fact]
		public void TheDebugButtonTogglesTheConsole()
		{
			BootToMap();
			Console console = GameObject.Find("MapScene").GetComponent<Console>();
			// The test checks two toggles from whatever state the console starts in.
			bool before = console.enabled;
			Assert.Null(PlayerInput.Tap("ConsoleDebugButton"));
			Assert.NotEqual(before, console.enabled);
			Assert.Null(PlayerInput.Tap("ConsoleDebugButton"));
			Assert.Equal(before, console.enabled);
		}

		[Fact]
		public void EffectsPlayAtTheSavedVolumeAndNotWhenSoundIsOff()
		{
			BootToMap();
			// Tapping CoinsButton plays ui_select at volume 0.7.
			Assert.Null(PlayerInput.Tap("CoinsButton"));
			AudioSource select = GameObject.Find("SoundEffectsContainer/ui_select").GetComponent<AudioSource>();
			Assert.True(select.isPlaying);
			Assert.Equal(0.7f, select.volume);

			// With sound set to 0, the close tap after 1.5 s must leave ui_select silent.
			PlayerPrefs.SetInt("sound", 0);
			Engine.Run(1.5f);
			Assert.Null(PlayerInput.Tap("DialogsPanel/BuyCoinsDialog(Clone)/CloseButton"));
			Assert.False(select.isPlaying);
		}

		[Fact]
		public void MusicFadesInToTheSavedVolumeAndOutWhenSwitchedOff()
		{
			BootToMap();
			AudioSource music = GameController.Instance.currentMusic.musicSource;
			// Music starts at the volume saved under musicVol.
			Assert.Equal(PlayerPrefs.GetFloat("musicVol"), music.volume);

			Assert.Null(PlayerInput.Tap("SettingsButton"));
			Assert.Null(PlayerInput.Tap("LanguageButton"));
			// MusicButton fades the music to 0 within half a second and a second tap fades it back
			// to musicVol.
			Assert.Null(PlayerInput.Tap("MusicButton"));
			Engine.Run(0.5f);
			Assert.Equal(0f, music.volume);
			Assert.Null(PlayerInput.Tap("MusicButton"));
			Engine.Run(0.5f);
			Assert.Equal(PlayerPrefs.GetFloat("musicVol"), music.volume);
		}
	}
}
