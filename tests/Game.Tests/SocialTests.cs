/*
 * Exercises Facebook login and logout, friends, gifts, game requests and analytics records from
 * the map. The constructor creates Facebook user 100000 (me) next to the guest and gives both
 * level 4 and a login of today; BootToMap("FacebookButton") boots as me, and plain BootToMap boots
 * as the guest. Gifts come from the pending requests in the Facebook settings: Inbox replaces them
 * before boot, and Requests reads them back after the game has acted. Tests lock
 * Srv.ServerState.Lock while they read its Records and OpenGraphPosts directly.
 */
extern alias server;
using System;
using System.Collections;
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
	/// <summary>Facebook, friends, gifts and analytics (jobs F1-F6, M3, M5, H3, A1) from the map, against the Facebook
	/// stand-in and the stand-in server.</summary>
	public class SocialTests : GameTest
	{
		private readonly Srv.User me;

		public SocialTests()
		{
			// FbUser returns the server's record for this Facebook id; tests edit it before boot
			// just like guest.
			me = Srv.ServerState.FbUser("100000");
			foreach (Srv.User u in new[] { guest, me })
			{
				u.MaxLevel = 4;
				u.LastLoginDay = Srv.ServerState.Now.Date;
			}
		}

		[Fact]
		public void AGuestLoggingInOnTheMapKeepsTheProgressAndMeetsTheFriends()
		{
			// Removing user 100000 first means logging in creates it, so the test checks that the
			// guest's level 3 and score 2600 move to the new Facebook user and the guest record is
			// removed.
			Srv.ServerState.FbUsers.Remove("100000");
			guest.MaxLevel = 3;
			guest.Scores[2] = 2600;
			BootToMap();
			Assert.Null(PlayerInput.Tap("TopPanel/FacebookButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "StartScene", 5));
			OnTheMap();

			Srv.User merged = Srv.ServerState.FbUser("100000");
			Assert.Equal(3, merged.MaxLevel);
			Assert.Equal(2600, merged.Scores[2]);
			Assert.DoesNotContain(guest, Srv.ServerState.MobileUsers.Values);
			Assert.True(UserController.Instance.isFB);
			Assert.Equal("100000", UserController.Instance.fbID);
			// After the merge the client holds the Facebook id, an empty mobile ID and level 3,
			// and the login button is gone.
			Assert.Equal(string.Empty, UserController.Instance.mobileID);
			Assert.Equal(3, UserController.Instance.maxLevel);
			Assert.False(GameObject.Find("TopPanel/FacebookButton"));

			Dictionary<string, Friend> friends = GameController.Instance.friends;
			// Friend levels, scores and installed flags come from the Facebook settings.
			Assert.Equal(5, friends["100001"].maxLevel);
			Assert.Equal(4200, friends["100002"].score[1]);
			Assert.False(friends["100004"].installed);
			// The latest log_online_users record must mark the player as not a guest.
			Assert.Equal("false", (string)Records("log_online_users").Last()["isGuest"]);
		}

		[Fact]
		public void AFailedFacebookLoginLeavesAGuestAtTheStartDialog()
		{
			// Settings with no Facebook user make the login fail; the loader must close with the
			// player still at GametypeDialog, and Guest then continues as the seeded guest.
			Environment.SetEnvironmentVariable("FACEBOOK_SETTINGS", Path.Combine(dataDir, "no-facebook-user.json"));
			Boot("FacebookButton");
			Engine.Run(2f);
			Assert.True(Opened("GametypeDialog"));
			Assert.False(DialogsController.Instance.dialogs.loader.activeInHierarchy);
			Assert.False(UserController.Instance.isFB);

			Assert.Null(PlayerInput.Tap("GuestButton"));
			OnTheMap();
			Assert.Equal(guest.UserId, UserController.Instance.mobileID);
		}

		[Fact]
		public void LoggingOutTakesTheFacebookPlayerBackToTheStartAsAGuest()
		{
			BootToMap("FacebookButton");
			Assert.Null(PlayerInput.Tap("TopPanel/FacebookLogout"));
			Assert.True(Engine.RunUntil(() => Opened("GametypeDialog"), 20));

			Assert.Equal("StartScene", Application.loadedLevelName);
			Assert.False(UserController.Instance.isFB);
			// Logout clears fbID in PlayerPrefs and the Facebook session, and the login button is
			// back once the guest reaches the map.
			Assert.Equal(string.Empty, PlayerPrefs.GetString("fbID"));
			Assert.False(Prime31.FacebookAndroid.isSessionValid());
			Assert.Null(PlayerInput.Tap("GuestButton"));
			OnTheMap();
			Assert.Equal(guest.UserId, UserController.Instance.mobileID);
			Assert.True(GameObject.Find("TopPanel/FacebookButton"));
		}

		[Fact]
		public void FriendsStandOnTheLevelTheyReachedAndATapSendsThemALife()
		{
			BootToMap("FacebookButton");

			// Avatars are collected from active objects; me stands with friends 100002 and 100003,
			// but my own avatar has no send button.
			LeveliconFriendManager[] avatars = Engine.Objects.Where(o => o.activeInHierarchy)
				.Select(o => o.GetComponent<LeveliconFriendManager>()).Where(a => a != null).ToArray();
			Assert.Equal(new[] { "100000", "100002", "100003" }, avatars.Select(a => a.friendData.fid).OrderBy(f => f).ToArray());
			LeveliconFriendManager boris = avatars.Single(a => a.friendData.fid == "100002");
			Assert.False(avatars.Single(a => a.friendData.fid == "100000").button.gameObject.activeSelf);

			// Tapping a friend's button sends that friend a game request and hides the button's
			// sprite.
			Assert.True(Tap(boris.button));
			Engine.Step();
			Assert.Contains(log, l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to 100002"));
			Assert.False(boris.button.sprite.gameObject.activeSelf);
		}

		[Fact]
		public void ALevelDialogRanksTheFriendsScoresInvitesEveryInvitableFriendAndARowSendsALife()
		{
			me.Scores[1] = 1500;
			me.Stars[1] = 1;
			BootToMap("FacebookButton");
			Assert.True(Tap(GameController.Instance.mapBackground.iconsManagers[1]));
			Engine.Run(0.5f);
			Player[] rows = DialogsController.Instance.GetLevelDialog().players;
			// Rows are ranked by score from high to low with thousands separators; Local is me
			// with 1,500.
			Assert.Equal(new[] { "#1 Boris 4,200", "#2 Anna 1,800", "#3 Local 1,500", "#4 Clara 1,100" },
				rows.Select(r => r.number.text + " " + r.nameText.text + " " + r.score.text).ToArray());

			// Invite all opens SelectFriendsDialog, and Send requests 100004 and 100005, the
			// friends who can be invited.
			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/InviteAllButton"));
			Engine.Step();
			Assert.True(Opened("SelectFriendsDialog"));
			Assert.Null(PlayerInput.Tap("DialogsPanel/SelectFriendsDialog(Clone)/SendButton"));
			Engine.Step();
			Assert.Contains(log, l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to 100004,100005:"));
			Assert.False(Opened("SelectFriendsDialog"));

			Player boris = DialogsController.Instance.GetLevelDialog().players.Single(p => p.friend != null && p.friend.friend.fid == "100002");
			// Two quick taps send one Extra Life request; after 3 s a tap sends again, so the
			// count becomes 2.
			Assert.True(Tap(boris.button));
			Assert.True(Tap(boris.button));
			Engine.Step();
			Assert.Single(log, l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to 100002: Extra Life"));
			Engine.Run(3f);
			Assert.True(Tap(boris.button));
			Engine.Step();
			Assert.Equal(2, log.Count(l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to 100002: Extra Life")));
		}

		[Fact]
		public void AnInviteRowSendsTheGameRequestToTheCheckedFriends()
		{
			MapBackgroundInit map = BootToMap("FacebookButton");
			Assert.True(Tap(map.iconsManagers[3]));
			Engine.Run(0.5f);
			// The first row flagged inviteIt is an invite row rather than a friend.
			Player invite = DialogsController.Instance.GetLevelDialog().players.First(p => p.inviteIt);

			Assert.True(Tap(invite.button));
			Engine.Step();
			Assert.True(Opened("SelectFriendsDialog"));
			FriendBoxManager[] boxes = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<FriendBoxManager>()).Where(b => b != null).ToArray();
			// Only the first friend box is checked, so the request goes to that friend alone.
			Assert.True(Tap(boxes[0].checkbox));
			Assert.Null(PlayerInput.Tap("DialogsPanel/SelectFriendsDialog(Clone)/SendButton"));
			Engine.Step();
			Assert.Contains(log, l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to " + boxes[0].friendData.fid + ":"));
		}

		[Fact]
		public void AfterAdvancingThePassedFriendAndTheUnlockedBoosterComeInTurn()
		{
			me.MaxLevel = 3;
			BootToMap("FacebookButton");
			GameController.Instance.boosters["colorbox"].level = 3;
			// levelFinishedAdvansed 1, a colorbox unlock at level 3 and a map reload show
			// PassFriendDialog for Clara at level 2 first; UnlockedItemDialog opens only after OK.
			GameController.Instance.levelFinishedAdvansed = 1;
			GameController.Instance.LoadLevel("MapScene");

			Assert.True(Engine.RunUntil(() => Opened("PassFriendDialog"), 10));
			PassFriendDialog passed = DialogsController.Instance.GetDialog("PassFriendDialog") as PassFriendDialog;
			Assert.Equal("Clara", passed.name2.text);
			Assert.Equal(new[] { "2", "Clara" }, passed.description.values);
			Assert.False(Opened("UnlockedItemDialog"));

			Assert.Null(PlayerInput.Tap("DialogsPanel/PassFriendDialog(Clone)/OkButton"));
			Assert.True(Opened("UnlockedItemDialog"));
			Assert.Equal("booster_colorbox", (DialogsController.Instance.GetDialog("UnlockedItemDialog") as UnlockedItemDialog).icon.spriteName);
		}

		[Fact]
		public void LikeOpensTheGamesPage()
		{
			BootToMap();
			Assert.Null(PlayerInput.Tap("TopPanel/LikeButton"));
			Assert.Contains("[Application.OpenURL] https://www.facebook.com/" + Config.FACEBOOK_PAGE_ID, log);
			Assert.NotEqual(string.Empty, Config.FACEBOOK_PAGE_ID);
		}

		[Fact]
		public void AFacebookPlayerSharingTheBonusPostsItToTheOpenGraph()
		{
			// OG_POST_URL is built from GAME_API_URL by swapping the api/game/ path; a default
			// LastLoginDay makes the bonus dialog open at boot.
			Environment.SetEnvironmentVariable("OG_POST_URL", Environment.GetEnvironmentVariable("GAME_API_URL").Replace("api/game/", "service_og_post.php/"));
			me.LastLoginDay = default(DateTime);
			BootToMap("FacebookButton");
			Assert.Null(PlayerInput.Tap("DialogsPanel/DailyBonusDialog(Clone)/ShareButton"));
			Engine.Run(1.5f);
			JsonNode post;
			lock (Srv.ServerState.Lock)
			{
				post = Assert.Single(Srv.ServerState.OpenGraphPosts);
			}
			Assert.Equal("win_bonus", (string)post["action"]);
			// bonus_amt must equal the coins gained over the 500 start.
			Assert.Equal((me.Coins - 500).ToString(), (string)post["bonus_amt"]);
			Assert.Equal(UserController.Instance.fbToken, (string)post["token"]);
		}

		/// <summary>The Facebook stand-in's settings with these pending requests (sender id, gift) instead.</summary>
		private void Inbox(params string[][] requests)
		{
			JsonNode settings = FacebookSettings();
			JsonArray list = new JsonArray();
			foreach (string[] r in requests)
			{
				// Each request's data is a JSON string holding the gift name and a qty of 1; Inbox
				// has to run before boot.
				list.Add(new JsonObject { ["from"] = r[0], ["message"] = r[1], ["data"] = "{\"data\": {\"gift\": \"" + r[1] + "\", \"qty\": 1} }" });
			}
			settings["requests"] = list;
			UseFacebookSettings(settings);
		}

		private static GiftLineManager[] GiftRows()
		{
			return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<GiftLineManager>())
				.Where(r => r != null).OrderBy(r => r.num).ToArray();
		}

		/// <summary>The game requests waiting for this Facebook user at the Facebook stand-in.</summary>
		private static IList Requests(string userId)
		{
			IList data = null;
			// The callback stores the reply's data list; one Engine.Step lets it run, and data
			// stays null if it has not.
			Prime31.Facebook.instance.graphRequest(userId + "/apprequests", Prime31.HTTPVerb.GET, (error, obj) => data = ((Dictionary<string, object>)obj)["data"] as IList);
			Engine.Step();
			return data;
		}

		[Fact]
		public void AFacebookUsersGiftsOpenAsRowsAndAcceptingALifeCreditsItAndDeletesTheRequest()
		{
			me.Lives = 3;
			BootToMap("FacebookButton");
			GiftsIconManager gifts = GameController.Instance.giftsIcon;
			// The default settings hold one pending request for me.
			Assert.Equal("1", gifts.num.text);

			Assert.True(Tap(gifts));
			Engine.Run(0.5f);
			Assert.True(Opened("GiftsDialog"));
			GiftLineManager row = GameObject.Find("GiftLine(Clone)").GetComponent<GiftLineManager>();
			Assert.Equal("btn_accept", row.buttonTitle.key);
			Assert.True(Tap(row.gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Engine.Run(1f);
			Assert.Equal(4, me.Lives);
			Assert.Equal("btn_sendback", row.buttonTitle.key);
			Assert.Empty(Requests("100000"));
		}

		[Fact]
		public void GiftRowsAreFullAtMaxLivesCoolDownAfterAnAcceptAndSendTheGiftBack()
		{
			Inbox(new[] { "100001", "lives" }, new[] { "100002", "moves" }, new[] { "100003", "moves" });
			me.Boosters["addmoves"] = 1;
			BootToMap("FacebookButton");
			GiftsIconManager badge = GameController.Instance.giftsIcon;
			Assert.Equal("3", badge.num.text);
			Assert.True(Tap(badge));
			Engine.Run(0.5f);
			GiftLineManager[] rows = GiftRows();
			// A moves gift shows as the addmoves booster; the lives row reads text_maxLives.
			Assert.Equal(new[] { "lives", "addmoves", "addmoves" }, rows.Select(r => r.gift.name).ToArray());
			Assert.Equal("text_maxLives", rows[0].description.key);

			// Accepting the lives gift opens a SimpleMessageDialog titled TitleFullGifts.
			Assert.True(Tap(rows[0].gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Assert.True(Opened("SimpleMessageDialog"));
			Assert.Equal("TitleFullGifts", (DialogsController.Instance.GetDialog("SimpleMessageDialog") as SimpleMessageDialog).title);
			Assert.Null(PlayerInput.Tap("DialogsPanel/SimpleMessageDialog(Clone)/CloseButton"));

			// Accepting a moves gift adds one addmoves, turns the row into Send back and lowers
			// the badge to 2; the other moves row starts a cooldown of just under 24 hours.
			Assert.True(Tap(rows[1].gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Engine.Run(1f);
			Assert.Equal(2, me.Boosters["addmoves"]);
			Assert.Equal("btn_sendback", rows[1].buttonTitle.key);
			Assert.Equal("2", badge.num.text);
			Assert.Matches("^23:59:[0-5][0-9]$", rows[2].buttonTitle.value);

			// Tapping the row on cooldown shows TitleTimerGifts.
			Assert.True(Tap(rows[2].gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Assert.Equal("TitleTimerGifts", (DialogsController.Instance.GetDialog("SimpleMessageDialog") as SimpleMessageDialog).title);
			Assert.Null(PlayerInput.Tap("DialogsPanel/SimpleMessageDialog(Clone)/CloseButton"));

			// Send back posts a moves gift to 100002, and the sent-back row leaves the list.
			Assert.True(Tap(rows[1].gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Engine.Step();
			Assert.Contains(log, l => l.StartsWith("[FacebookAndroid] game request") && l.Contains("to 100002:"));
			Dictionary<string, object> sent = (Dictionary<string, object>)Assert.Single(Requests("100002"));
			Assert.Equal("moves", new JSONObject((string)sent["data"])["data"]["gift"].str);
			Assert.Equal(2, GiftRows().Length);
		}

		[Fact]
		public void ABoosterGiftAtTheLimitIsFullAndStaysInTheInbox()
		{
			Inbox(new[] { "100002", "moves" });
			// At boostersLimit the row is dimmed to 0.5, accepting shows the full message, and the
			// request stays in my inbox.
			me.Boosters["addmoves"] = Config.boostersLimit;
			BootToMap("FacebookButton");
			Assert.True(Tap(GameController.Instance.giftsIcon));
			Engine.Run(0.5f);
			GiftLineManager row = Assert.Single(GiftRows());
			Assert.Equal(0.5f, row.button.alpha);
			Assert.Equal("accept_and_send_back", row.description.key);
			Assert.True(Tap(row.gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Engine.Run(1f);
			Assert.Equal("TitleFullGifts", (DialogsController.Instance.GetDialog("SimpleMessageDialog") as SimpleMessageDialog).title);
			Assert.Equal("1", GameController.Instance.giftsIcon.num.text);
			Assert.Single(Requests("100000"));
		}

		[Fact]
		public void AGiftTakenOnAnotherDeviceStartsItsRowOnCooldown()
		{
			me.Lives = 2;
			// A lives gift taken 3600 s ago on the server starts the row at 22:59:xx, and tapping
			// it adds no life.
			me.Gifts["lives"] = Srv.ServerState.Seconds - 3600;
			BootToMap("FacebookButton");
			Assert.True(Tap(GameController.Instance.giftsIcon));
			Engine.Run(0.5f);
			GiftLineManager row = Assert.Single(GiftRows());
			Assert.Matches("^22:59:[0-5][0-9]$", row.buttonTitle.value);
			Assert.True(Tap(row.gameObject.GetComponentInChildren<GiftLineButtonManager>()));
			Assert.Equal(2, me.Lives);
		}

		private static Dictionary<string, object> Request(string id, string data)
		{
			// Builds a request dictionary with an id, recipient, sender, application and raw data
			// string, as UpdateGifts reads them.
			return new Dictionary<string, object>
			{
				{ "id", id },
				{ "to", new Dictionary<string, object> { { "id", "100000" } } },
				{ "from", new Dictionary<string, object> { { "id", "100001" }, { "name", "Anna Berg" } } },
				{ "application", new Dictionary<string, object> { { "id", "app" } } },
				{ "data", data }
			};
		}

		[Fact]
		public void AGiftRequestWithNoGiftObjectOrNoSenderIsSkipped()
		{
			// Without a boot these ids and an empty friends map are set by hand so UpdateGifts can
			// be fed raw requests.
			UserController.Instance.fbID = "100000";
			FacebookController.Instance.FBAPPID = "app";
			GameController.Instance.friends = new Dictionary<string, Friend>();
			// Request 1 is not JSON, 2 is cut off, 3 has no gift, 4 names destroy, and 5 loses its
			// sender below; only 4 is kept, as breakice.
			List<object> requests = new List<object>
			{
				Request("1_100000", "gift=lives"),
				Request("2_100000", "{\"data\": "),
				Request("3_100000", "{\"data\": {\"id\": 4} }"),
				Request("4_100000", "{\"data\": {\"gift\": \"destroy\", \"qty\": 1} }"),
				Request("5_100000", "{\"data\": {\"gift\": \"lives\", \"qty\": 1} }")
			};
			requests.Cast<Dictionary<string, object>>().Last().Remove("from");
			GiftsController.Instance.UpdateGifts(new Dictionary<string, object> { { "data", requests } });
			Gift gift = Assert.Single(GiftsController.Instance.gifts);
			Assert.Equal("4_100000", gift.fullID);
			Assert.Equal("breakice", gift.name);
		}

		/// <summary>Plays this level from its map icon and collects its key parts and a two-star score; the caller finishes it.</summary>
		private static GameLevelController PlayToTwoStars(int levelId)
		{
			Assert.True(Tap(GameController.Instance.mapBackground.iconsManagers[levelId]));
			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.inited, 10));
			GameLevelController level = GameLevelController.Instance;
			// Collects every key part and sets the score to the level's second star threshold.
			level.keyPartsCollected = level.keyParts;
			level.levelScores = GameController.Instance.GetLevel(levelId).stars[1];
			return level;
		}

		[Fact]
		public void AWonLevelSendsItsStarsScoreAndMovesLeftAsOneBatch()
		{
			BootToMap("FacebookButton");
			GameLevelController level = PlayToTwoStars(2);
			level.movesLeftForStats = 4;
			level.DoLevelFinish();
			Engine.Step();

			List<JsonNode> records;
			lock (Srv.ServerState.Lock)
			{
				// The win must produce the last three records in this order: stars_num, score and
				// moves_left.
				records = Srv.ServerState.Records.Skip(Srv.ServerState.Records.Count - 3).ToList();
			}
			Assert.Equal(new[] { "stars_num", "score", "moves_left" }, records.Select(r => (string)r["type"]).ToArray());
			Assert.Equal("two_stars", (string)records[0]["stars_ach"]);
			Assert.Equal(level.levelScores, (int)records[1]["score"]);
			Assert.Equal(4, (int)records[2]["num_bubbles"]);
			Assert.Equal("false", (string)records[2]["is_buyer"]);
			Assert.All(records, r => Assert.Equal(2, (int)r["level_id"]));
			Assert.All(records, r => Assert.Equal("100000", (string)r["uid"]));
			Assert.All(records, r => Assert.Equal("false", (string)r["isGuest"]));
		}

		[Fact]
		public void AFacebookPlayersWinBestScorePassedFriendAndUnlocksArePostedToTheOpenGraph()
		{
			// The post URL is built from apiUrl so posts reach the server's OpenGraphPosts.
			Environment.SetEnvironmentVariable("OG_POST_URL", apiUrl.Replace("api/game/", "service_og_post.php/"));
			me.MaxLevel = 3;
			BootToMap("FacebookButton");
			GameLevelController level = PlayToTwoStars(3);
			level.DoLevelFinish();
			Engine.Step();
			// Setting the colorbox unlock level to maxLevel makes the map report it as unlocked on
			// return.
			GameController.Instance.boosters["colorbox"].level = UserController.Instance.maxLevel;
			Assert.True(Engine.RunUntil(() => Opened("LevelDialogPhone"), 15));
			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/CloseButton"));
			Assert.Null(PlayerInput.Tap("DialogsPanel/PassFriendDialog(Clone)/OkButton"));
			Assert.True(Opened("UnlockedItemDialog"));
			PassFriendDialog passed = DialogsController.Instance.GetDialog("PassFriendDialog") as PassFriendDialog;

			// Raising maxLevel to 11 and marking an advance makes the reload post unlock_zone 1.
			UserController.Instance.maxLevel = 11;
			GameController.Instance.levelFinishedAdvansed = 1;
			GameController.Instance.LoadLevel("MapScene");
			Engine.Step();
			OnTheMap();
			Assert.True(Opened("UnlockedItemDialog"));
			List<JsonNode> posts;
			lock (Srv.ServerState.Lock)
			{
				posts = Srv.ServerState.OpenGraphPosts.ToList();
			}
			// Posts are flattened to their field values without the token and sorted, so the check
			// does not depend on the order they were sent.
			Assert.Equal(new[] { "complete_level 3 " + level.levelScores + " 2", "post_highscore 100000 " + level.levelScores,
				"surpass_profile " + passed.friend2.friend.fid + " " + passed.levelNum, "unlock_booster hyper", "unlock_zone 1" },
				posts.Select(p => string.Join(" ", p.AsObject().Where(f => f.Key != "token").Select(f => (string)f.Value))).Order().ToArray());
			Assert.All(posts, p => Assert.Equal(UserController.Instance.fbToken, (string)p["token"]));
		}

		[Fact]
		public void TheRelaysKeysAreCachedAcrossStartsAndRenewedNearTheirExpiry()
		{
			BootToMap();
			// The relay key is stored in PlayerPrefs; Save keeps it across Engine.Reset.
			string key = PlayerPrefs.GetString("kinesisAccessKey");
			Assert.StartsWith("AK", key);
			PlayerPrefs.Save();

			Engine.Reset();
			BootToMap();
			Assert.True(StatsController.Instance.inited);
			Assert.Equal(key, PlayerPrefs.GetString("kinesisAccessKey"));

			// A validity that ends 4000 s after start counts as near expiry, so the third boot
			// must get a new key.
			PlayerPrefs.SetInt("kinesisAccessKeyValidTill", GameController.Instance.startSec + 4000);
			PlayerPrefs.Save();
			Engine.Reset();
			BootToMap();
			Assert.True(StatsController.Instance.inited);
			Assert.NotEqual(key, PlayerPrefs.GetString("kinesisAccessKey"));
			// Each of the three boots writes one log_online_users record.
			Assert.Equal(3, Records("log_online_users").Count);
		}
	}
}
