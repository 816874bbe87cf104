/*
 * Drives the booster features end to end. Each test sets the guest account's stock and coins,
 * boots the game, and plays or opens a level. From then on it acts only through PlayerInput taps
 * and drags and Engine steps, checking controller state, sprite alpha and which dialogs are open.
 * Stocks are checked on both sides: guest.Boosters for the server, GameController or
 * UserController for the client. Play builds a small fixed board so that booster targets sit at
 * known cells, and UseOn holds the shared mask-and-apply sequence of the targeted boosters.
 */
extern alias server;
using System.Collections.Generic;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>
	/// Boosters (jobs L11, L12): the in-level booster bar on a board played as level 90 (every booster
	/// unlocked), and the pre-level boosters picked in LevelDialog on the map.
	/// </summary>
	public class BoosterTests : GameTest
	{
		/// <summary>
		/// Rows are separated by commas and cells by spaces, row 0 first. At(x, y) reads column x
		/// of row y, so the tests below use the k at (2, 0) as a key, the * at (0, 2) as the iced
		/// jewel and the x at (1, 2) as the locked one.
		/// </summary>
		private const string Layout = "o o k o k,o o o o o,* x o o o,o o o o o,o o o o o";
		/// <summary>
		/// Colours for the same grid. The iced (0, 2) and locked (1, 2) jewels are colour 1, hence
		/// sprite jewel1 once they are freed; the key cells carry k.
		/// </summary>
		private const string Colours = "1 2 k 1 k,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 4 5 1";

		private static JewelsController Jc
		{
			get { return JewelsController.Instance; }
		}

		/// <summary>Boots the guest into level 1, then plays the given board as level 90.</summary>
		private static void Play(string layout = Layout, string colours = Colours)
		{
			// Boot lands the guest in level 1, and only once that level is ready is the custom
			// level played over it.
			Boot();
			Assert.True(Engine.RunUntil(LevelReady, 60f));
			Level level = new Level();
			level.id = 90;
			level.gemsNo = 5;
			level.moves = 20;
			level.stars = new int[] { 100, 200, 300 };
			level.key = "1";
			level.layout = layout;
			level.layoutTutor = colours;
			PlayLevel(level);
			// Two seconds let the new board appear and settle before any tap.
			Engine.Run(2f);
		}

		/// <summary>
		/// Column x, row y, looked up through the field's jewel id.
		/// </summary>
		private static Jewel At(int x, int y)
		{
			return Board.jewels[Board.GetFieldByCoordinates(x, y).JewelId()];
		}

		/// <summary>
		/// Jewel objects are named Jewel plus their id; a null from Tap is what every test expects
		/// of a tap that went through.
		/// </summary>
		private static void TapJewel(Jewel j)
		{
			Assert.Null(PlayerInput.Tap("Jewel" + j.jManager.jewelId));
		}

		private static BoosterIngameIconManager Icon(string booster)
		{
			// Booster icons are named Booster_ plus the booster key used in the stock.
			return GameObject.Find("Booster_" + booster).GetComponent<BoosterIngameIconManager>();
		}

		/// <summary>Taps the booster; the board is masked: <paramref name="refused"/> is dimmed and a tap on it
		/// does nothing, a tap on <paramref name="target"/> applies the booster and lifts the mask.</summary>
		private static void UseOn(string booster, Jewel refused, Jewel target)
		{
			Assert.Null(PlayerInput.Tap("Booster_" + booster));
			Assert.True(Icon(booster).spriteAnimBack.enabled);
			// While a booster waits for its target, jewels it cannot take are dimmed to 0.4.
			Assert.Equal(0.4f, refused.jManager.sprite.alpha);
			TapJewel(refused);
			Assert.True(Icon(booster).spriteAnimBack.enabled);
			TapJewel(target);
			// Applying the booster must clear every booster mode, not only its own.
			Assert.False(Jc.boosterBombMode || Jc.boosterStealMode || Jc.boosterBreakMode || Jc.boosterUnlockMode || Jc.boosterSwapMode);
			Assert.False(Icon(booster).spriteAnimBack.enabled);
			Assert.Equal(1f, refused.jManager.sprite.alpha);
			// The dimmed jewel is restored at once, but the whole board is only checked after play
			// is allowed again.
			Assert.True(Engine.RunUntil(() => Jc.allowPlayerSwap, 10f));
			Assert.All(Board.jewels.Values, j => Assert.Equal(1f, j.jManager.sprite.alpha));
		}

		[Fact]
		public void StealBoosterTakesAKeyPartFromTheStock()
		{
			Play();
			Jewel key = At(2, 0);
			UseOn("steal", At(0, 0), key);
			// The key jewel leaves the board and counts as one collected key part.
			Assert.DoesNotContain(key, Board.jewels.Values);
			Assert.Equal(1, GameLevelController.Instance.keyPartsCollected);
			Assert.Equal(0, guest.Boosters["steal"]);
		}

		[Fact]
		public void BreakIceBoosterThawsAnIcedJewel()
		{
			Play();
			Jewel iced = At(0, 2);
			UseOn("breakice", At(1, 2), iced);
			Assert.False(iced.frozen);
			Assert.Equal("jewel1", iced.jManager.sprite.spriteName);
			Assert.Equal(0, guest.Boosters["breakice"]);
		}

		[Fact]
		public void UnlockBoosterOpensEveryLockOfAJewel()
		{
			Play();
			Jewel locked = At(1, 2);
			UseOn("unlock", At(0, 2), locked);
			// One use opens every lock: locks drops straight to 0.
			Assert.Equal(0, locked.locks);
			Assert.Equal("jewel1", locked.jManager.sprite.spriteName);
			Assert.Equal(0, guest.Boosters["unlock"]);
		}

		[Fact]
		public void PrelevelAddMovesAndStarBombComeFromTheStockIntoTheLevel()
		{
			guest.MaxLevel = 27;
			guest.LastLoginDay = Srv.ServerState.Now.Date;
			MapBackgroundInit map = BootToMap();
			Tap(map.iconsManagers[27]);
			// One frame lets the tapped map icon open its LevelDialog.
			Engine.Step();
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			Assert.True(Tap(dialog.addMovesBooster));
			Assert.True(Tap(dialog.starBombBooster));
			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LevelScene" && GameLevelController.Instance.inited, 20f));
			// The moves counter shows the level's moves plus Config.extra_moves from the add-moves
			// booster.
			Assert.Equal((GameController.Instance.GetLevel(27).moves + Config.extra_moves).ToString(), GameObject.Find("MovesCounter/label").GetComponent<UILabel>().text);
			Engine.Run(3f);
			// Once the board settles, the star bomb has put three bombs on it.
			Assert.Equal(3, new List<Jewel>(Board.jewels.Values).FindAll(j => j.bomb).Count);
			Assert.Equal(0, guest.Boosters["addmoves"]);
			Assert.Equal(0, guest.Boosters["starbomb"]);
			Assert.Equal(500, guest.Coins);
		}

		[Fact]
		public void APrelevelBoosterTooDearOpensTheCoinShopInstead()
		{
			guest.MaxLevel = 9;
			guest.LastLoginDay = Srv.ServerState.Now.Date;
			// 100 coins and no colour box in stock, so choosing one in the dialog cannot be paid
			// for.
			guest.Coins = 100;
			guest.Boosters["colorbox"] = 0;
			MapBackgroundInit map = BootToMap();
			Tap(map.iconsManagers[9]);
			Engine.Step();
			Assert.True(Tap(DialogsController.Instance.GetLevelDialog().colorBoxBooster));
			Assert.Null(PlayerInput.Tap("DialogsPanel/LevelDialogPhone(Clone)/PlayButton"));
			Engine.Run(1f);
			// Play opens the coin shop instead of loading the level, and no coins are taken.
			Assert.True(Opened("BuyCoinsDialog"));
			Assert.Equal("MapScene", Application.loadedLevelName);
			Assert.Equal(100, guest.Coins);
		}

		[Fact]
		public void TheStockServesOncePerLevelThenCoinsPayAndAfterTheDialogOnceTheBuyIsDirect()
		{
			// Two in stock, yet only the first use in a level draws on it.
			guest.Boosters["bomb"] = 2;
			Play();
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			TapJewel(At(0, 4));
			Assert.True(Engine.RunUntil(() => Jc.allowPlayerSwap, 10f));
			Engine.Run(1f);
			Assert.Equal(1, guest.Boosters["bomb"]);

			// Second use: the stock still holds 1, but the buy dialog opens and the purchase is
			// paid in coins, leaving the stock at 1 and the balance at 400.
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.True(Opened("BuyBoosterDialog"));
			Assert.Null(PlayerInput.Tap("PurchaseButton"));
			Assert.True(Engine.RunUntil(() => Jc.boosterBombMode, 5f));
			TapJewel(At(1, 4));
			Assert.True(Engine.RunUntil(() => Jc.allowPlayerSwap, 10f));
			Engine.Run(2f);
			Assert.Equal(1, guest.Boosters["bomb"]);
			Assert.Equal(400, guest.Coins);

			// Third use: no dialog; 100 more coins are taken at once, and client and server agree
			// on 300.
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.False(Opened("BuyBoosterDialog"));
			Assert.True(Engine.RunUntil(() => Jc.boosterBombMode, 5f));
			Assert.Equal(300, guest.Coins);
			Assert.Equal(300, UserController.Instance.Coins);
		}

		[Fact]
		public void AnotherBoosterTappedWhileOneIsInUseCostsNothing()
		{
			Play();
			// Bomb mode is on, so the swap tap is ignored: swap mode stays off and the swap count
			// stays 1 on client and server alike.
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.Null(PlayerInput.Tap("Booster_swap"));
			Engine.Run(0.5f);
			Assert.True(Jc.boosterBombMode);
			Assert.False(Jc.boosterSwapMode);
			Assert.Equal(1, GameController.Instance.boosters["swap"].userCount);
			Assert.Equal(1, guest.Boosters["swap"]);
		}

		[Fact]
		public void TheSwapBoosterMovesAColourBoxWithoutSettingItOffAndEnds()
		{
			Play();
			Jewel box = At(2, 2);
			// The jewel at (2, 2) becomes a colour box before the swap booster is used on it.
			JewelsController.Instance.ConvertJewelToColorbox(box);
			Assert.Null(PlayerInput.Tap("Booster_swap"));
			// Dragging it by +10 on y moves it from (2, 2) to (2, 1). Swap mode then ends and the
			// move count stays at the level's 20.
			Assert.Null(PlayerInput.Drag("Jewel" + box.jManager.jewelId, 0f, 10f));
			Engine.Run(0.5f);
			Assert.True(Engine.RunUntil(() => Jc.allowPlayerSwap, 10f));
			Assert.False(Jc.boosterSwapMode);
			Assert.Same(box, At(2, 1));
			Assert.Equal(20, GameLevelController.Instance.movesLeft);
		}

		[Fact]
		public void TooFewCoinsOpenNeedCoinsWhichLeadsToTheCoinShop()
		{
			guest.Boosters["bomb"] = 0;
			guest.Coins = 50;
			Play();
			// With no stock and only 50 coins, the purchase button opens NeedCoinsDialog, which
			// leads on to the coin shop; the balance stays 50 on both sides.
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.Null(PlayerInput.Tap("PurchaseButton"));
			Assert.True(Opened("NeedCoinsDialog"));
			Assert.False(Jc.boosterBombMode);
			Assert.Equal(50, UserController.Instance.Coins);
			Assert.Null(PlayerInput.Tap("DialogsPanel/NeedCoinsDialog(Clone)/BuyButton"));
			Assert.True(Opened("BuyCoinsDialog"));
			Assert.Equal(50, guest.Coins);
		}

		[Fact]
		public void ALockedBoosterShowsItsUnlockLevelAndALongPressItsDescription()
		{
			// Level 1 is played as booted here, and the bomb is still locked in it.
			Boot();
			Assert.True(Engine.RunUntil(LevelReady, 60f));
			Engine.Run(2f);
			BoosterIngameIconManager bomb = Icon("bomb");
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.True(bomb.tooltip.panel.enabled);
			// The tooltip holds a localisation key and its values; the bomb unlocks at level 19.
			Assert.Equal("unlock_at_level_x", bomb.tooltip.text.key);
			Assert.Equal(new[] { "19" }, bomb.tooltip.text.values);
			Assert.False(Jc.boosterBombMode);
			Assert.False(Opened("BuyBoosterDialog"));

			// A long press is sent as OnPress true, then half a second of play, then OnPress
			// false, which hides the description again.
			bomb.gameObject.SendMessage("OnPress", true);
			Engine.Run(0.5f);
			Assert.True(bomb.tooltipHover.panel.enabled);
			Assert.Equal("bomb_description", bomb.tooltipHover.text.key);
			bomb.gameObject.SendMessage("OnPress", false);
			Assert.False(bomb.tooltipHover.panel.enabled);
			Assert.Equal(1, guest.Boosters["bomb"]);
		}

		[Fact]
		public void BreakIceAndUnlockAreOffOnABoardWithoutIceOrLocks()
		{
			// A plain board with no ice or lock cells.
			Play("o o o o o,o o o o o,o o o o o,o o o o o,o o o o o", "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 4 5 1");
			Assert.Null(PlayerInput.Tap("Booster_breakice"));
			Assert.Null(PlayerInput.Tap("Booster_unlock"));
			Assert.False(Jc.boosterBreakMode || Jc.boosterUnlockMode);
			// The unlock icon is drawn at half alpha, and the breakice count is left unspent.
			Assert.Equal(0.5f, Icon("unlock").sprite.alpha);
			Assert.Equal(1, GameController.Instance.boosters["breakice"].userCount);
			Assert.False(Opened("BuyBoosterDialog"));
		}
	}
}
