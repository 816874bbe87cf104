/*
 * Plays boards inside LevelScene. The constructor boots a guest into level 1. Play then builds a
 * Level from a layout string and a colour string, hands it to PlayLevel as the client's copy, and
 * waits until swaps are allowed. Both strings separate rows with commas and cells with spaces, and
 * At(x, y) takes x as the column and y as the row. As the asserts show, Drag with a positive dx
 * swaps a jewel with its right neighbour, and with a negative dy with the one below. Tests then
 * step the engine and read jewels, labels, controller state and server records.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using PlayerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Playing a level: a guest boots against the stand-in server and lands in level 1; other boards are
	/// then loaded as the client's copy of a level, with the colours fixed by a tutor layout.
	/// </summary>
	public class LevelTests : GameTest
	{
		/// <summary>
		/// Every cell of the 5 by 5 board is an ordinary field.
		/// </summary>
		private const string Grid5 = "o o o o o,o o o o o,o o o o o,o o o o o,o o o o o";
		/// <summary>
		/// Fixed colours for Grid5. Row 2 reads 1 1 2 1 5, so swapping (2,2) with (3,2) gives 1 1 1
		/// 2 5, whose only match is the three 1s at x 0 to 2. Swapping (0,0) with (1,0) matches
		/// nothing.
		/// </summary>
		private const string Colours = "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 4 5 1";

		public LevelTests()
		{
			// The default login as a new guest lands in level 1, which the first test checks
			// before any Play.
			Boot();
			Assert.True(Engine.RunUntil(LevelReady, 60f));
		}

		/// <summary>Plays the given board as level <paramref name="id"/> (the client's copy of it).</summary>
		private static void Play(string layout, string colours, int moves = 20, int id = 90)
		{
			// Only id, moves and the two strings vary; five colours and the star thresholds 100,
			// 200 and 300 are the same for every board built here.
			Level level = new Level();
			level.id = id;
			level.gemsNo = 5;
			level.moves = moves;
			level.stars = new int[] { 100, 200, 300 };
			level.key = "1";
			level.layout = layout;
			// The colour string goes into layoutTutor, which fixes the colours so that the board
			// is not random.
			level.layoutTutor = colours;
			PlayLevel(level);
		}

		private static Jewel At(int x, int y)
		{
			Field f = Board.GetFieldByCoordinates(x, y);
			// A negative jewel id marks a field that holds no jewel, for example while it waits
			// for a refill.
			return f.JewelId() < 0 ? null : Board.jewels[f.JewelId()];
		}

		private static void Drag(int x, int y, float dx, float dy)
		{
			// The jewel's scene object is named Jewel followed by its id.
			Assert.Null(PlayerInput.Drag("Jewel" + Board.GetFieldByCoordinates(x, y).JewelId(), dx, dy));
		}

		private static void SpendTheLastMove()
		{
			// A single move spent on a matching swap leaves no moves, which brings up the offer to
			// buy more.
			Play(Grid5, Colours, 1);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => Opened("BuyMovesDialog"), 10f));
		}

		private static string Label(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void FirstLevelShowsTheBoardMovesAndScore()
		{
			Assert.Equal(1, GameLevelController.Instance.levelId);
			// The 81 jewels belong to level 1 as the server sent it, not to a board built in this
			// file.
			Assert.Equal(81, Board.jewels.Count);
			Assert.Equal("key1_p1", At(4, 0).jManager.sprite.spriteName);
			Assert.Equal("20", Label("MovesCounter/label"));
			Assert.Equal("0", Label("PointsCounter/label"));
			Assert.Equal("key1_background", GameObject.Find("PlayArea/Amulet/amuletBack").GetComponent<UISprite>().spriteName);
			Assert.True(GameLevelController.Instance.touchAllowed);
		}

		[Fact]
		public void TheLayoutShowsHolesLocksIceBlocksAndKeyParts()
		{
			// The asserts tie the codes to cells: - is no field at (0,0), # a blocked field, / one
			// lock, x two locks, * ice and k a key part. The two k cells give two key parts; the
			// one at (2,2) on the bottom row is a finisher, while (3,0) on the top row is not.
			Play("- o / k,o x * o,# o k o", "- 1 2 k,3 4 5 1,# 2 k 3");
			Assert.NotNull(GameObject.Find("LevelBackground/BackgroundSprite").GetComponent<UITexture>().mainTexture);
			Assert.Null(Board.GetFieldByCoordinates(0, 0));
			Assert.True(Board.GetFieldByCoordinates(0, 2).blocked);
			Assert.Equal(1, At(2, 0).locks);
			Assert.Equal(2, At(1, 1).locks);
			Assert.True(At(2, 1).frozen);
			Assert.Equal("jewel2_lock1", At(2, 0).jManager.sprite.spriteName);
			Assert.Equal("jewel5_ice", At(2, 1).jManager.sprite.spriteName);
			Assert.Equal(2, GameLevelController.Instance.keyParts);
			Assert.Equal(2, At(2, 2).visualType);
			Assert.True(Board.GetFieldByCoordinates(2, 2).finisher);
			Assert.False(Board.GetFieldByCoordinates(3, 0).finisher);
		}

		[Fact]
		public void ASwapWithoutAMatchGoesBackAndSpendsNoMove()
		{
			Play(Grid5, Colours);
			int a = At(0, 0).jManager.jewelId, b = At(1, 0).jManager.jewelId;
			Drag(0, 0, 10f, 0f);
			// A second is enough for the swap to be played back.
			Engine.Run(1f);
			Assert.Equal(a, At(0, 0).jManager.jewelId);
			Assert.Equal(b, At(1, 0).jManager.jewelId);
			Assert.Equal("20", Label("MovesCounter/label"));
			Assert.True(JewelsController.Instance.allowPlayerSwap);
		}

		[Fact]
		public void ASwapMakingThreeSpendsAMoveScoresWithAFlyingLabelAndRefills()
		{
			Play(Grid5, Colours);
			Jewel above = At(1, 1);
			Drag(2, 2, 10f, 0f);
			// The flying score label is read before it disappears.
			Engine.Run(0.25f);
			Assert.Equal(Config.score_threeGems.ToString(), Label("PlayArea/FlyScore(Clone)/label"));
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Assert.Equal("19", Label("MovesCounter/label"));
			Assert.True(GameLevelController.Instance.levelScores >= Config.score_threeGems);
			Assert.Equal(GameLevelController.Instance.levelScores.ToString(), Label("PointsCounter/label"));
			Assert.All(Board.fields, f => Assert.True(f.JewelId() >= 0));
			// The jewel above the cleared cell in column 1 falls one row into it.
			Assert.Same(above, At(1, 2));
		}

		[Fact]
		public void MatchPeelsLockAndIceInsteadOfRemovingTheJewels()
		{
			// Ice at (0,2) and a lock at (1,2) sit in the matched row. The match takes off the
			// lock and the ice, and both jewels stay in place.
			Play("o o o o o,o o o o o,* / o o o,o o o o o,o o o o o", Colours);
			Jewel iced = At(0, 2), locked = At(1, 2);
			Drag(2, 2, 10f, 0f);
			Engine.Run(0.3f);
			Assert.Equal(0, locked.locks);
			Assert.False(iced.frozen);
			Assert.Same(locked, At(1, 2));
			Assert.Same(iced, At(0, 2));
			Assert.Equal("jewel1", iced.jManager.sprite.spriteName);
		}

		[Fact]
		public void IceDoesNotFallAndHoldsUpTheRefillBelowIt()
		{
			// Ice at (0,1) sits above the cleared cell (0,2) and stays put, so that cell is still
			// empty once play resumes, while column 1 is refilled.
			Play("o o o o o,* o o o o,o o o o o,o o o o o,o o o o o", Colours);
			Jewel iced = At(0, 1);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Assert.Same(iced, At(0, 1));
			Assert.Null(At(0, 2));
			Assert.NotNull(At(1, 2));
		}

		[Fact]
		public void FourInARowMakesABombAStraightFiveAColourBoxAndAnLAStarBomb()
		{
			// Column 2 has a 1 at (2,3), so swapping (2,2) downward makes row 2 read 1 1 1 1 5,
			// four in a row, which leaves a bomb at (2,2).
			Play(Grid5, "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 1 4 3,2 3 4 5 1");
			Drag(2, 2, 0f, -10f);
			Engine.Run(0.3f);
			Assert.True(At(2, 2).bomb);
			Assert.Equal("jewel1_bomb", At(2, 2).jManager.sprite.spriteName);
			// Row 2 ends in 1 1 here, so the same swap lines up five 1s and gives a colour box.
			Play(Grid5, "1 2 3 1 2,3 4 5 3 4,1 1 2 1 1,4 5 1 4 3,2 3 4 5 2");
			Drag(2, 2, 0f, -10f);
			Engine.Run(0.3f);
			Assert.Equal(JewelTypes.colorbox, At(2, 2).jewelType);
			// Swapping (3,2) to the left puts a 1 at (2,2). That completes both 1 1 1 on row 2 and
			// the 1s of column 2 at rows 2 to 4, an L shape that leaves a star bomb.
			Play(Grid5, "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 1 4 3,2 3 1 5 1");
			Drag(3, 2, -10f, 0f);
			Engine.Run(0.3f);
			Assert.Contains(Board.jewels.Values, j => j.fiery);
		}

		[Fact]
		public void AMatchedBombClearsAroundItAStarBombItsRowAndColumnAndASwappedColourBoxItsColour()
		{
			Play(Grid5, Colours);
			JewelsController.Instance.ConvertJewelToBomb(At(0, 2));
			Board.ResetJewelsList();
			// The bomb at (0,2) is part of the usual match; its neighbours at (1,1) and (1,3) go,
			// while (4,0) is out of reach.
			Jewel above = At(1, 1), below = At(1, 3), far = At(4, 0);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Assert.DoesNotContain(above, Board.jewels.Values);
			Assert.DoesNotContain(below, Board.jewels.Values);
			Assert.Contains(far, Board.jewels.Values);

			Play(Grid5, Colours);
			JewelsController.Instance.ConvertJewelToFiery(At(0, 2));
			// A star bomb at (0,2) clears column 0 and row 2, so (0,0), (0,4) and (4,2) go and
			// (4,0) stays.
			List<Jewel> crossed = new List<Jewel> { At(0, 0), At(0, 4), At(4, 2) };
			far = At(4, 0);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Assert.All(crossed, j => Assert.DoesNotContain(j, Board.jewels.Values));
			Assert.Contains(far, Board.jewels.Values);

			Play(Grid5, Colours);
			JewelsController.Instance.ConvertJewelToColorbox(At(2, 2));
			// A positive dy swaps the colour box with the jewel above it, and the swap counts as a
			// move even without a match.
			Drag(2, 2, 0f, 10f);
			Engine.Run(0.25f);
			Assert.Equal("19", Label("MovesCounter/label"));
			Engine.Run(1f);
			Assert.DoesNotContain(Board.jewels.Values, j => j.jewelType == JewelTypes.colorbox);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
		}

		[Fact]
		public void AStarBombGoingOffInsideAnLLeavesNothingForTheReshuffleToMoveTheKeyPartWith()
		{
			// The key at (0,0) sits above a blocked field at (0,3) and a hole at (0,4). After the
			// star bomb clears column 0, the key comes to rest on (0,2).
			Play("k o o o o,o o o o o,o o o o o,# o o o o,- o o o o", "k 2 3 1 2,3 4 5 3 4,1 1 2 1 5,# 5 1 4 3,- 3 1 5 1");
			JewelsController.Instance.ConvertJewelToFiery(At(0, 2));
			Drag(3, 2, -10f, 0f);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Jewel key = At(0, 2);
			Assert.Equal(JewelTypes.amulet, key.jewelType);
			// Each row is the one above shifted by two cells, a pattern the test treats as leaving
			// no moves. A field's colour is the digit at index 2 * x of row y, so (1,0) gets the 2
			// at index 2 of the first row.
			string[] noMoves = { "1 2 3 4 5", "3 4 5 1 2", "5 1 2 3 4", "2 3 4 5 1", "4 5 1 2 3" };
			foreach (Field f in Board.fields)
			{
				Jewel j = Board.GetJewelById(f.JewelId(), true);
				if (j != null && j.jewelType == JewelTypes.standart)
				{
					j.visualType = noMoves[f.y][2 * f.x] - '0';
				}
			}
			// Swaps are first refused while the board is reshuffled and then allowed again; the
			// key must not have moved.
			Assert.True(Engine.RunUntil(() => !JewelsController.Instance.allowPlayerSwap, 5f));
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Assert.Same(key, At(0, 2));
		}

		[Fact]
		public void ThreeSpecialsChargeTheWeaponWhichHitsRandomJewels()
		{
			Play(Grid5, Colours);
			// The test expects the ids to grow by at least fieldsForWeapon, one new jewel for each
			// jewel the weapon hits.
			int lastId = JewelsController.Instance.lastIdAdded;
			for (int i = 0; i < 3; i++)
			{
				// Three charges fire the weapon.
				GameLevelController.Instance.playArea.weaponManager.Charge(Board.fields[0]);
			}
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.lastIdAdded >= lastId + Board.fieldsForWeapon, 10f));
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
		}

		[Fact]
		public void TheBoardIsRefilledOnlyWhenTheWeaponsLastProjectileHasLanded()
		{
			JewelsController jc = JewelsController.Instance;
			// Six rounds on the level 1 board from the constructor. Each round waits until the
			// board settles, with no reposition and no lockers, before checking that every field
			// holds a jewel.
			for (int v = 0; v < 6; v++)
			{
				for (int i = 0; i < 3; i++)
				{
					GameLevelController.Instance.playArea.weaponManager.Charge(Board.fields[0]);
				}
				Engine.Run(2f);
				Assert.True(Engine.RunUntil(() => jc.allowPlayerSwap && !jc.inReposition && jc.lockers.Count == 0, 20f));
				Assert.All(Board.fields, f => Assert.True(f.JewelId() >= 0));
			}
		}

		[Fact]
		public void KeyPartAtTheBottomFinishesTheLevelEvenWithMoreMovesThanJewels()
		{
			// Level id 1 with 30 moves, more than the 25 fields of the board. The key at (2,4) is
			// already on the bottom row, so one matching swap is enough to finish the level.
			Play("o o o o o,o o o o o,o o o o o,o o o o o,o o k o o", "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 k 5 1", 30, 1);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => GameController.Instance.levelFinished == 1, 30f));
			Assert.Equal(1, GameLevelController.Instance.keyPartsCollected);
			Assert.Equal("success", GameController.Instance.levelFinishedStatus);
			Assert.Equal(3, GameController.Instance.levelFinishedStars);
			Assert.True(GameObject.Find("FinishSuccess") != null);
			// The finish goes on to its advanced step and then back to the map.
			Assert.True(Engine.RunUntil(() => GameController.Instance.levelFinishedAdvansed == 1, 5f));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene", 20f));
		}

		[Fact]
		public void AKeyCompletedOnTheLastMoveWinsTheLevel()
		{
			// Same board with a single move: the win must come before the out-of-moves offer.
			Play("o o o o o,o o o o o,o o o o o,o o o o o,o o k o o", "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 k 5 1", 1, 1);
			Drag(2, 2, 10f, 0f);
			Assert.True(Engine.RunUntil(() => GameController.Instance.levelFinished == 1, 30f));
			Assert.Equal("success", GameController.Instance.levelFinishedStatus);
			Assert.False(Opened("BuyMovesDialog"));
			Assert.True(GameObject.Find("FinishSuccess") != null);
		}

		[Fact]
		public void AWeaponChargedByTheLastMoveThatBringsTheKeyDownWinsWithoutAMovesOffer()
		{
			Play("o o o o o,o o o o o,o o o o o,o o o o k,o o o o o", "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 1 4 k,2 3 4 5 1", 1, 1);
			// With 25 fields for the weapon, every field of the board is a target.
			Board.fieldsForWeapon = 25;
			GameLevelController.Instance.playArea.weaponManager.Charge(Board.fields[0]);
			// Two charges here. The test counts on the special made by the last move, four in a
			// row (1 1 1 1 5 on row 2), to add the third charge.
			GameLevelController.Instance.playArea.weaponManager.Charge(Board.fields[0]);
			Drag(2, 2, 0f, -10f);
			Assert.True(Engine.RunUntil(() => GameController.Instance.levelFinished == 1, 30f));
			Assert.Equal("success", GameController.Instance.levelFinishedStatus);
			Assert.False(Opened("BuyMovesDialog"));
		}

		[Fact]
		public void IdleBoardShowsAHintABoardWithoutMovesIsReshuffledAndKeyPartsGlow()
		{
			Play(Grid5, Colours);
			// Seven idle seconds bring a hint of three jewels.
			Engine.Run(7f);
			Assert.NotNull(JewelsController.Instance.hintJewelIds);
			Assert.Equal(3, JewelsController.Instance.hintJewelIds.Count);
			// Read over its fields, this board's standard colours are 1234312; after the reshuffle
			// that string must differ. The key part then starts to glow, seen as an iTween on its
			// jewel.
			Play("o o k,o o o,o o #", "1 2 k,3 4 3,1 2 #");
			string colours = "";
			foreach (Field f in Board.fields)
			{
				Jewel j = Board.GetJewelById(f.JewelId(), true);
				colours += j != null && j.jewelType == JewelTypes.standart ? j.visualType.ToString() : "";
			}
			Assert.NotEqual("1234312", colours);
			Jewel key = At(2, 0);
			Assert.True(Engine.RunUntil(() => key.jManager.GetComponent<iTween>() != null, 20f));
		}

		[Fact]
		public void OutOfMovesOffersMovesAndGivingUpFailsTheLevelAsTheServerRecords()
		{
			SpendTheLastMove();
			// While the offer is open, touches on the board are refused.
			Assert.False(GameLevelController.Instance.touchAllowed);
			Assert.Null(PlayerInput.Tap("FinishButton"));
			Assert.Equal("fail", GameController.Instance.levelFinishedStatus);
			Assert.Equal(0, GameController.Instance.levelFinishedStars);
			Assert.True(Engine.RunUntil(() => GameObject.Find("GameOver") != null, 2f));
			Engine.Run(1f);
			JsonNode fail = Assert.Single(Records("fail_reason"));
			Assert.Equal("moves", (string)fail["fail_id"]);
			// 90 is the default id that Play gives its level.
			Assert.Equal(90, (int)fail["level_id"]);
		}

		[Fact]
		public void MovesTakenFromAGiftLetThePlayGoOn()
		{
			SpendTheLastMove();
			// One add moves booster is in stock here, and the purchase button spends it instead of
			// coins.
			Assert.Equal(1, GameController.Instance.boosters["addmoves"].userCount);
			Assert.Null(PlayerInput.Tap("PurchaseButton"));
			Assert.True(Engine.RunUntil(() => GameLevelController.Instance.touchAllowed, 5f));
			// Moves restart at Config.extra_moves, since none were left.
			Assert.Equal(Config.extra_moves.ToString(), Label("MovesCounter/label"));
			Assert.Equal(0, GameController.Instance.boosters["addmoves"].userCount);
		}

		[Fact]
		public void ExitButtonAsksAndLeavingGoesToTheMap()
		{
			Assert.Null(PlayerInput.Tap("EndLevelButton"));
			Assert.True(Opened("ExitDialog"));
			Assert.Null(PlayerInput.Tap("ExitButton"));
			Assert.Equal("fail", GameController.Instance.levelFinishedStatus);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MapScene", 20f));
		}

		[Fact]
		public void ALostLevelSpendsALifeAndTheMapCountsDownToTheNextOne()
		{
			Assert.Null(PlayerInput.Tap("EndLevelButton"));
			Assert.Null(PlayerInput.Tap("ExitButton"));
			OnTheMap();
			// The server's guest has 4 lives after the lost level, and the map shows 4 along with
			// a minutes:seconds countdown.
			Assert.Equal(4, guest.Lives);
			LivesManager lives = GameController.Instance.lives;
			Assert.Equal("4", lives.counter.text);
			Assert.Matches("^[0-9]+:[0-5][0-9]$", lives.timerCounterText.text);
		}

		[Fact]
		public void ABombBoosterFromStockRemovesTheTappedJewelAndWithoutStockIsBoughtWithCoins()
		{
			Play(Grid5, Colours);
			Engine.Run(2f);
			// One bomb booster is in stock; tapping it enters bomb mode and takes it from stock at
			// once.
			Assert.Equal(1, GameController.Instance.boosters["bomb"].userCount);
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.True(JewelsController.Instance.boosterBombMode);
			Assert.Equal(0, GameController.Instance.boosters["bomb"].userCount);
			Jewel target = At(0, 4);
			Assert.Null(PlayerInput.Tap("Jewel" + Board.GetFieldByCoordinates(0, 4).JewelId()));
			Assert.False(JewelsController.Instance.boosterBombMode);
			Assert.DoesNotContain(target, Board.jewels.Values);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			Engine.Run(1f);
			// A booster used from stock is recorded as not after a purchase and with no currency
			// cost.
			JsonNode helper = Assert.Single(Records("helper"));
			Assert.Equal("bomb", (string)helper["helper_id"]);
			Assert.Equal("false", (string)helper["afterPurchase"]);
			Assert.Equal(0, (int)helper["currencyCost"]);
			int coins = UserController.Instance.Coins;
			// Stock is now empty, so the booster opens the buy dialog, and the purchase takes its
			// coinsPrice from the coins.
			Assert.Null(PlayerInput.Tap("Booster_bomb"));
			Assert.True(Opened("BuyBoosterDialog"));
			Assert.Null(PlayerInput.Tap("PurchaseButton"));
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.boosterBombMode, 5f));
			Assert.Equal(coins - GameController.Instance.boosters["bomb"].coinsPrice, UserController.Instance.Coins);
		}

		[Fact]
		public void SwapBoosterKeepsASwapThatMakesNoMatchAndSpendsNoMove()
		{
			Play(Grid5, Colours);
			Engine.Run(2f);
			Assert.Null(PlayerInput.Tap("Booster_swap"));
			Assert.True(JewelsController.Instance.boosterSwapMode);
			int a = At(0, 0).jManager.jewelId;
			Drag(0, 0, 10f, 0f);
			Assert.True(Engine.RunUntil(() => JewelsController.Instance.allowPlayerSwap, 10f));
			// With the swap booster, the jewel from (0,0) stays at (1,0) even though nothing
			// matches, and no move is spent.
			Assert.Equal(a, At(1, 0).jManager.jewelId);
			Assert.False(JewelsController.Instance.boosterSwapMode);
			Assert.Equal("20", Label("MovesCounter/label"));
		}

		[Fact]
		public void PreLevelBoostersLandOnTheBoard()
		{
			GameController.Instance.colorBoxBoost = true;
			GameController.Instance.starBombBoost = true;
			GameController.Instance.addMovesBoost = true;
			Play(Grid5, Colours);
			// The add moves boost adds Config.extra_moves to the level's 20 moves before play
			// starts.
			Assert.Equal((20 + Config.extra_moves).ToString(), Label("MovesCounter/label"));
			Engine.Run(3f);
			// After three seconds the boosts have placed one colour box, and three jewels are
			// bombs.
			Assert.Single(Board.jewels.Values, j => j.jewelType == JewelTypes.colorbox);
			Assert.Equal(3, new List<Jewel>(Board.jewels.Values).FindAll(j => j.bomb).Count);
		}
	}
}
