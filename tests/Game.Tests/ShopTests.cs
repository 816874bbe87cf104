/*
 * Checks the coin, lives, cash and combined shops and the daily bonus from the map. Buy taps a
 * shop control, requires the loader to show, then waits for it to hide plus one more second, so
 * each purchase has completed before the test reads the guest's coins, lives, cash or purchases.
 * Until a test calls BillingStore.SetPaying(true), purchases go through the store but credit
 * nothing and record no purchase. The constructor gives a level 3 guest who logged in today; the
 * bonus tests move LastLoginDay back a day.
 */
extern alias server;
using System.Linq;
using System.Text.Json.Nodes;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>Coin, lives and combined shops and the daily bonus (jobs S1-S4) for a returning guest on
	/// the map; the billing stand-in answers unpaid unless a test makes it pay.</summary>
	public class ShopTests : GameTest
	{
		public ShopTests()
		{
			guest.MaxLevel = 3;
			guest.LastLoginDay = Srv.ServerState.Now.Date;
		}

		/// <summary>Taps a buying control and waits until the store's answer has taken the loader away.</summary>
		private static void Buy(Component c)
		{
			Assert.True(Tap(c));
			// The loader must be up right after the tap, which shows that a store request started;
			// waiting for it to hide lets the result reach the server and the HUD.
			Assert.True(DialogsController.Instance.dialogs.loader.activeInHierarchy);
			Assert.True(Engine.RunUntil(() => !DialogsController.Instance.dialogs.loader.activeInHierarchy, 10));
			Engine.Run(1f);
		}

		private static BuyLivesDialog OpenLivesShop()
		{
			Assert.True(Tap(GameController.Instance.lives));
			Assert.True(Opened("BuyLivesDialog"));
			return DialogsController.Instance.GetBuyExtraLivesDialog();
		}

		private static BuyExtraDialog OpenCombinedShop(string buyType)
		{
			// The combined shop is fetched from DialogsController, given a buyType of coins, cash
			// or lives, and shown directly.
			BuyExtraDialog shop = DialogsController.Instance.GetDialog("BuyExtraDialog") as BuyExtraDialog;
			shop.buyType = buyType;
			DialogsController.Instance.Show(shop.gameObject);
			return shop;
		}

		private double UnlimitedLeft()
		{
			// Seconds of unlimited lives left, measured against the server clock.
			return guest.UnlimTimeLeft(Srv.ServerState.Seconds);
		}

		[Fact]
		public void TheCoinShopShowsTheServersPacksAndCreditsOnlyAPaidPurchaseOnceTheServerHasTheReceipt()
		{
			BootToMap();
			Assert.True(Tap(GameController.Instance.coinsButton));
			BuyCoinsDialog shop = DialogsController.Instance.GetBuyExtraDialog();
			CoinsExtraBoxManager[] packs = shop.extraBoxes;
			// Five packs with server values, matching icons and prices in dollars.
			Assert.Equal(new[] { "1,200", "2,600", "7,000", "15,000", "40,000" }, packs.Select(b => b.value.text).ToArray());
			Assert.Equal(new[] { "buy_coins_1", "buy_coins_2", "buy_coins_3", "buy_coins_4", "buy_coins_5" }, packs.Select(b => b.extraIcon.spriteName).ToArray());
			Assert.All(packs, b => Assert.StartsWith("$", b.price.text));

			Buy(packs[2]);
			// Unpaid: no purchase recorded, and both balances stay at 500.
			Assert.Empty(guest.Purchases);
			Assert.Equal(500, guest.Coins);
			Assert.Equal(500, UserController.Instance.Coins);

			BillingStore.SetPaying(true);
			Assert.True(Tap(GameController.Instance.coinsButton));
			Buy(DialogsController.Instance.GetBuyExtraDialog().extraBoxes[2]);
			// Paid: one purchase ending in /4 and 500 + 7,000 coins on the server and the HUD.
			Assert.EndsWith("/4", Assert.Single(guest.Purchases));
			Assert.Equal(7500, guest.Coins);
			Assert.Equal("7500", GameController.Instance.coinsButton.label.text);
		}

		[Fact]
		public void AFacebookUsersPurchaseIsVerifiedUnderTheFacebookId()
		{
			Srv.User me = Srv.ServerState.FbUser("100000");
			me.MaxLevel = 3;
			me.LastLoginDay = Srv.ServerState.Now.Date;
			// FacebookButton boots as Facebook user 100000, so the purchase must land on that user
			// and not on the guest; pack 0 adds 1,200.
			BootToMap("FacebookButton");
			BillingStore.SetPaying(true);
			Assert.True(Tap(GameController.Instance.coinsButton));
			Buy(DialogsController.Instance.GetBuyExtraDialog().extraBoxes[0]);
			Assert.EndsWith("/2", Assert.Single(me.Purchases));
			Assert.Empty(guest.Purchases);
			Assert.Equal(500 + 1200, me.Coins);
		}

		[Fact]
		public void TheLivesShopSellsEachBoxsOwnOfferAndClosingUnboughtOpensThePromo()
		{
			guest.Lives = 2;
			BootToMap();
			BuyLivesDialog shop = OpenLivesShop();
			// Box order: a week of unlimited lives, a day of unlimited lives, an extra life slot,
			// then a refill.
			Assert.Equal(new[] { "info_livesForWeek", "info_livesForDay", "info_additionalSlot", "info_refill" },
				shop.extraBoxes.Select(b => b.value.GetComponent<UILocalize>().key).ToArray());
			// An unpaid refill leaves 2 lives and the scene on the map.
			Buy(shop.extraBoxes[3]);
			Assert.Equal(2, guest.Lives);
			Assert.Empty(guest.Purchases);
			Assert.Equal("MapScene", Application.loadedLevelName);

			BillingStore.SetPaying(true);
			Buy(OpenLivesShop().extraBoxes[3]);
			// A paid refill brings 2 lives up to 5.
			Assert.Equal(5, guest.Lives);
			Assert.Equal("5", GameController.Instance.lives.counter.text);
			Buy(OpenLivesShop().extraBoxes[0]);
			// The week box gives 7 days of unlimited lives, allowing 60 s of slack for elapsed
			// time.
			Assert.InRange(UnlimitedLeft(), 7 * 86400 - 60, 7 * 86400);

			OpenLivesShop();
			// Closing the shop without buying loads the PromoNoLives scene, which sets sceneName
			// to promo after a step.
			Assert.Null(PlayerInput.Tap("DialogsPanel/BuyLivesDialog(Clone)/CloseButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "PromoNoLives", 5));
			Engine.Step();
			Assert.Equal("promo", GameController.Instance.sceneName);
		}

		[Fact]
		public void LivesOffersFollowTheLivesTheSlotsAndUnlimitedTime()
		{
			// With 8 lives in 8 slots, refill and extra slot refuse taps; after a day of unlimited
			// lives every box is hidden and the description reads lives_unlimited.
			guest.LifeSlots = 8;
			guest.Lives = 8;
			BootToMap();
			BuyLivesDialog shop = OpenLivesShop();
			Assert.False(Tap(shop.extraBoxes[3]));
			Assert.False(Tap(shop.extraBoxes[2]));
			BillingStore.SetPaying(true);
			Buy(shop.extraBoxes[1]);
			Assert.InRange(UnlimitedLeft(), 86400 - 60, 86400);
			shop = OpenLivesShop();
			Assert.All(shop.extraBoxes, b => Assert.False(b.gameObject.activeSelf));
			Assert.Equal("lives_unlimited", shop.description.key);
		}

		[Fact]
		public void TheCombinedShopBuysThePackOfTheCheckedBox()
		{
			BootToMap();
			BillingStore.SetPaying(true);
			BuyExtraDialog shop = OpenCombinedShop("coins");
			// Box 0 starts checked; tapping box 2 leaves only box 2 checked, and the buy button
			// buys it for 2,600 coins.
			Assert.True(shop.checkBoxes[0].value);
			Assert.True(Tap(shop.extraBoxes[2]));
			Assert.Equal(new[] { 2 }, Enumerable.Range(0, shop.checkBoxes.Length).Where(i => shop.checkBoxes[i].value).ToArray());
			Buy(shop.button);
			Assert.Equal(500 + 2600, guest.Coins);
			shop = OpenCombinedShop("cash");
			Assert.True(Tap(shop.extraBoxes[4]));
			Buy(shop.button);
			// Cash starts at 10 and box 4 adds 150.
			Assert.Equal(10 + 150, guest.Cash);

			shop = OpenCombinedShop("lives");
			// In the lives shop the refill box refuses the tap, and box 1 sells a day of unlimited
			// lives.
			Assert.False(Tap(shop.extraBoxes[3]));
			Assert.True(Tap(shop.extraBoxes[1]));
			Buy(shop.button);
			Assert.InRange(UnlimitedLeft(), 86400 - 60, 86400);
		}

		[Fact]
		public void TheCashCounterOpensTheCashShopWhoseUnpaidPurchaseCreditsNothing()
		{
			BootToMap();
			Assert.Equal("10", GameController.Instance.cashButton.label.text);
			Assert.Null(PlayerInput.Tap("TopPanel/CashButton"));
			Assert.True(Opened("BuyExtraDialog"));
			BuyExtraDialog shop = DialogsController.Instance.GetDialog("BuyExtraDialog") as BuyExtraDialog;
			Assert.Equal(new[] { "5", "12", "30", "70", "150" }, shop.extraBoxes.Take(5).Select(b => b.value.text).ToArray());
			// Box 5 is tapped and then box 1; the unpaid buy must credit no cash and log no
			// exception.
			Assert.True(Tap(shop.extraBoxes[5]));
			Assert.True(Tap(shop.extraBoxes[1]));
			Buy(shop.button);
			Assert.Empty(guest.Purchases);
			Assert.Equal(10, guest.Cash);
			Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
		}

		[Fact]
		public void TheDailyBonusPaysTheDaysAmountOnceHoweverOftenOkIsTappedAndTheServerRecordsIt()
		{
			// A login yesterday with a streak of 1 opens the bonus; its amount is index 2 of the
			// comma-separated dailyBonus_returnDays.
			guest.LastLoginDay = Srv.ServerState.Now.Date.AddDays(-1);
			guest.Consecutive = 1;
			BootToMap();
			Assert.True(Opened("DailyBonusDialog"));
			// For a guest an FBloginDialog opens over the bonus and has to be closed first.
			Assert.Null(PlayerInput.Tap("DialogsPanel/FBloginDialog(Clone)/CloseButton"));
			int bonus = int.Parse(Config.dailyBonus_returnDays.Split(',')[2]);

			// Two OK taps must pay once: one bonus added to 500 and one daily_bonus_award record
			// for coins marked as a guest under the device id.
			Assert.Null(PlayerInput.Tap("DialogsPanel/DailyBonusDialog(Clone)/OkButton"));
			Assert.Null(PlayerInput.Tap("DialogsPanel/DailyBonusDialog(Clone)/OkButton"));
			Engine.Run(1.5f);
			Assert.False(Opened("DailyBonusDialog"));
			Assert.Equal(500 + bonus, guest.Coins);
			JsonNode record = Assert.Single(Records("daily_bonus_award"));
			Assert.Equal("coins", (string)record["currencyType"]);
			Assert.Equal(bonus, (int)record["currencyAward"]);
			Assert.Equal("true", (string)record["isGuest"]);
			Assert.Equal(UserController.Instance.deviceID.ToString(), (string)record["uid"]);
			Assert.DoesNotContain(log, l => l.StartsWith("Warning: [HTTP.Request]"));
		}

		[Fact]
		public void ALongStreakPaysTheLastDaysAmountAndAGuestsShareAsksForALogin()
		{
			guest.LastLoginDay = Srv.ServerState.Now.Date.AddDays(-1);
			// A streak of 6 runs past the five shown days: the fifth box is active and the total
			// is its 300.
			guest.Consecutive = 6;
			BootToMap();
			Assert.True(Opened("FBloginDialog"));
			DailyBonusDialog bonus = DialogsController.Instance.GetDialog("DailyBonusDialog") as DailyBonusDialog;
			Assert.Equal(new[] { "100", "150", "200", "250", "300" }, bonus.daysValues.Select(l => l.text).ToArray());
			Assert.Equal("buy_coins_holder_active", bonus.daysBackgrounds[4].spriteName);
			Assert.Equal("300", bonus.totalBonusCoins.text);

			Assert.Null(PlayerInput.Tap("DialogsPanel/FBloginDialog(Clone)/CloseButton"));
			// As a guest, Share opens FBloginDialog but still pays, so 500 + 300 = 800.
			Assert.Null(PlayerInput.Tap("DialogsPanel/DailyBonusDialog(Clone)/ShareButton"));
			Assert.True(Opened("FBloginDialog"));
			Engine.Run(2f);
			Assert.False(Opened("DailyBonusDialog"));
			Assert.Equal(800, guest.Coins);
			Assert.Equal("800", GameController.Instance.coinsButton.label.text);
		}
	}
}
