extern alias server;
using System;
using System.IO;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>The coin shop against the billing stand-in: unpaid unless the test makes it pay.</summary>
	[Collection("Engine")]
	public class StoreTests : IDisposable
	{
		private readonly string dataDir = Path.Combine(Path.GetTempPath(), "store-tests-" + Guid.NewGuid().ToString("N"));

		public StoreTests()
		{
			Environment.SetEnvironmentVariable("GAME_API_URL", Srv.Host.Start(0) + "api/game/");
			Srv.ServerState.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			Engine.Log = delegate(string text) { };
			Engine.Reset();
			SceneTable.Install();
		}

		public void Dispose()
		{
			BillingStore.SetPaying(false);
			Engine.Reset();
			Srv.Host.Stop();
			Environment.SetEnvironmentVariable("GAME_API_URL", null);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
			Directory.Delete(dataDir, true);
		}

		private static void BuyCoinsPack2()
		{
			Assert.Null(PlayerInput.Tap("CoinsButton"));
			Assert.True(Engine.RunUntil(() => DialogsController.Instance.IsDialogOpened("BuyCoinsDialog(Clone)"), 5));
			BuyCoinsDialog shop = DialogsController.Instance.GetBuyExtraDialog();
			shop.extraBoxes[0].gameObject.SendMessage("OnClick");
			Assert.True(DialogsController.Instance.dialogs.loader.activeInHierarchy);
			Assert.True(Engine.RunUntil(() => !DialogsController.Instance.dialogs.loader.activeInHierarchy, 10));
			Engine.Run(1f);
		}

		[Fact]
		public void AnUnpaidPurchaseHidesTheLoaderAndCreditsNothingUntilTheStorePays()
		{
			Srv.User user = Srv.ServerState.MobileUserForDevice(SystemInfo.deviceUniqueIdentifier);
			user.MaxLevel = 2;
			user.LastLoginDay = Srv.ServerState.Now.Date;
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => DialogsController.Instance.IsDialogOpened("GametypeDialog(Clone)"), 20));
			Assert.Null(PlayerInput.Tap("GuestButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.coinsButton != null, 30));
			Engine.Run(3f);
			int coins = user.Coins;

			BuyCoinsPack2();
			Assert.Equal(coins, user.Coins);
			Assert.Equal(coins, UserController.Instance.Coins);

			BillingStore.SetPaying(true);
			BuyCoinsPack2();
			Assert.Equal(coins + 1200, user.Coins);
			Assert.Equal(coins + 1200, UserController.Instance.Coins);
		}
	}
}
