extern alias server;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>The coin shop against the billing stand-in: unpaid unless the test makes it pay.</summary>
	public class StoreTests : GameTest
	{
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
			guest.MaxLevel = 2;
			guest.LastLoginDay = Srv.ServerState.Now.Date;
			Application.LoadLevel("StartScene");
			Assert.True(Engine.RunUntil(() => DialogsController.Instance.IsDialogOpened("GametypeDialog(Clone)"), 20));
			Assert.Null(PlayerInput.Tap("GuestButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene" && GameController.Instance.coinsButton != null, 30));
			Engine.Run(3f);
			int coins = guest.Coins;

			BuyCoinsPack2();
			Assert.Equal(coins, guest.Coins);
			Assert.Equal(coins, UserController.Instance.Coins);

			BillingStore.SetPaying(true);
			BuyCoinsPack2();
			Assert.Equal(coins + 1200, guest.Coins);
			Assert.Equal(coins + 1200, UserController.Instance.Coins);
		}
	}
}
