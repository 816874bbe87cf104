extern alias server;
using System;
using System.Collections.Generic;
using PlayerStandIn;
using UnityEngine;
using Xunit;
using Srv = server::GameServer;

namespace Game.Tests
{
	/// <summary>Lessons (jobs T1, T2): a guest of the stand-in server at a given level plays the lessons of
	/// the server's levels through the lesson boxes and circles, as the player would.</summary>
	public class TutorialTests : GameTest
	{
		/// <summary>Boots the guest whose progress stops at <paramref name="maxLevel"/>: level 1 opens at once,
		/// a later one waits on the map.</summary>
		private void BootAt(int maxLevel)
		{
			// Every level below maxLevel gets 2 stars and a 3000 score, so with maxLevel 3 levels
			// 1 and 2 count as played.
			for (int i = 1; i < maxLevel; i++)
			{
				guest.Stars[i] = 2;
				guest.Scores[i] = 3000;
			}
			guest.MaxLevel = maxLevel;
			guest.LastLoginDay = Srv.ServerState.Now.Date;
			Boot();
			// A guest at level 1 is taken straight into the level, so the test waits for
			// LevelReady; any later level leaves the guest on the map.
			if (maxLevel == 1)
			{
				Assert.True(Engine.RunUntil(LevelReady, 60f));
			}
			else
			{
				OnTheMap();
			}
		}

		/// <summary>Opens level <paramref name="id"/> from its map icon and plays it.</summary>
		private static void PlayFromMap(int id)
		{
			// Tapping the icon opens the level dialog, and the one-second run lets it appear
			// before PlayButton is tapped; every PlayerInput call is expected to return null.
			Assert.True(Tap(GameController.Instance.mapBackground.iconsManagers[id]));
			Engine.Run(1f);
			Assert.Null(PlayerInput.Tap("PlayButton"));
			Assert.True(Engine.RunUntil(LevelReady, 60f));
		}

		/// <summary>Plays the server's level <paramref name="id"/>, past the guest's progress.</summary>
		private static void PlayAs(int id)
		{
			// Loads the server's level through PlayLevel, skipping the map and dialog, whatever
			// the guest's progress.
			PlayLevel(GameController.Instance.GetLevel(id));
		}

		/// <summary>The guest's first win of level 1 (a one-move copy of it), and back on the map.</summary>
		private static void WinLevelOne()
		{
			// Overwrites layout and layoutTutor on the level object before it is played, so the
			// one rightward drag of the jewel at (2, 2) is meant to win it.
			Level level = GameController.Instance.GetLevel(1);
			level.layout = "o o o o o,o o o o o,o o o o o,o o o o o,o o k o o";
			level.layoutTutor = "1 2 3 1 2,3 4 5 3 4,1 1 2 1 5,4 5 3 4 3,2 3 k 5 1";
			PlayLevel(level);
			Assert.Null(PlayerInput.Drag("Jewel" + Board.GetFieldByCoordinates(2, 2).JewelId(), 10f, 0f));
			OnTheMap();
		}

		private static string Hint()
		{
			// Returns the localisation key of the lesson panel's text, or null while no panel
			// exists, so tests can wait for the key to change.
			GameObject description = GameObject.Find("PlayArea/Tutorials/girlPanelPhone/description");
			return description == null ? null : description.GetComponent<UILocalize>().key;
		}

		private static string Moves()
		{
			return GameObject.Find("MovesCounter/label").GetComponent<UILabel>().text;
		}

		private static bool Settled()
		{
			// The board counts as settled when player swaps are allowed and no repositioning is
			// running; lesson swaps are only accepted in this state.
			return JewelsController.Instance.allowPlayerSwap && !JewelsController.Instance.inReposition;
		}

		private static TutorialIngameBoxesManager Box(string name)
		{
			return GameObject.Find(name).GetComponent<TutorialIngameBoxesManager>();
		}

		/// <summary>
		/// Gives -1 for a missing or empty field and for special, locked or frozen jewels, so these
		/// never count towards a run.
		/// </summary>
		private static int Colour(int x, int y)
		{
			Field f = Board.GetFieldByCoordinates(x, y);
			if (f == null || f.JewelId() < 0)
			{
				return -1;
			}
			Jewel j = Board.jewels[f.JewelId()];
			return j.jewelType == JewelTypes.standart && j.locks < 1 && !j.frozen ? j.visualType : -1;
		}

		/// <summary>
		/// Counts same-colour jewels stepping (dx, dy) away from (x, y), excluding the start; with
		/// colours 4, 4, 4 at x = 0..2, Count(0, 0, 1, 0, 4) is 2.
		/// </summary>
		private static int Count(int x, int y, int dx, int dy, int c)
		{
			int n = 0;
			while (Colour(x + (n + 1) * dx, y + (n + 1) * dy) == c)
			{
				n++;
			}
			return n;
		}

		private static bool InRun(int x, int y)
		{
			int c = Colour(x, y);
			// A sum of 2 along either axis means a line of three; for example, one matching jewel
			// to the left plus one to the right.
			return c >= 0 && (Count(x, y, 1, 0, c) + Count(x, y, -1, 0, c) >= 2 || Count(x, y, 0, 1, c) + Count(x, y, 0, -1, c) >= 2);
		}

		/// <summary>A player's swap that makes a three: the jewel, and the drag delta to its right or lower
		/// neighbour.</summary>
		private static void SwapThatMatches(out string jewel, out Vector2 delta)
		{
			// Scans row by row, trying only the right and lower neighbour, so each adjacent pair
			// is tried once and the first match found wins.
			for (int y = 0; y < Board.mapHeight; y++)
			{
				for (int x = 0; x < Board.mapWidth; x++)
				{
					int c = Colour(x, y);
					if (c < 0)
					{
						continue;
					}
					int[][] steps = { new[] { 1, 0 }, new[] { 0, 1 } };
					foreach (int[] s in steps)
					{
						int o = Colour(x + s[0], y + s[1]);
						// Swapping equal colours changes nothing, and a -1 neighbour can't take
						// part, so both are skipped.
						if (o < 0 || o == c)
						{
							continue;
						}
						Field a = Board.GetFieldByCoordinates(x, y), b = Board.GetFieldByCoordinates(x + s[0], y + s[1]);
						int ja = a.JewelId(), jb = b.JewelId();
						// Swaps the jewel ids on the two fields only for the InRun check and
						// restores them before returning, so the board is left unchanged either
						// way.
						a.SetJewelId(jb);
						b.SetJewelId(ja);
						bool match = InRun(x, y) || InRun(x + s[0], y + s[1]);
						a.SetJewelId(ja);
						b.SetJewelId(jb);
						if (match)
						{
							jewel = "Jewel" + ja;
							// A step down the rows becomes a negative y drag, the same sign the
							// lesson-three test uses to swap downward.
							delta = new Vector2(s[0] * 10f, -s[1] * 10f);
							return;
						}
					}
				}
			}
			throw new InvalidOperationException("no move on the board");
		}

		private static void AssertPlayable()
		{
			Assert.Null(GameObject.Find("Tutorials"));
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Engine.RunUntil(Settled, 20f));
			string jewel;
			Vector2 delta;
			SwapThatMatches(out jewel, out delta);
			// Reads the counter before the drag; half a second later it must show exactly one
			// less.
			int moves = int.Parse(Moves());
			Assert.Null(PlayerInput.Drag(jewel, delta.x, delta.y));
			Engine.Run(0.5f);
			Assert.Equal((moves - 1).ToString(), Moves());
		}

		[Fact]
		public void FirstLessonRunsToItsEndAndLeavesTheLevelPlayable()
		{
			BootAt(1);
			Engine.Run(0.5f);
			Assert.Equal("tut_lvl1", Hint());
			// The leftward drag makes the first lesson swap; the test then waits for phase 2 and a
			// settled board.
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -10f, 0f));
			Assert.True(Engine.RunUntil(() => Hint() == "tut_lvl1_phase2" && Settled(), 20f));
			// The second step uses tutorial3Boxes aimed at field 49. After both lesson swaps the
			// counter has dropped from 20 to 18.
			Assert.Equal(49, Box("tutorial3Boxes").targetField);
			Assert.Null(PlayerInput.Drag("tutorial3Boxes", 10f, 0f));
			Assert.True(Engine.RunUntil(() => GameObject.Find("tutorialCircle") != null, 5f));
			Assert.Equal("tut_lvl1_phase3", Hint());
			Assert.Equal("18", Moves());

			Assert.Null(PlayerInput.Tap("tutorialCircle"));
			// Two single steps after the tap let the circle's close take effect before
			// AssertPlayable looks for the panel.
			Engine.Step();
			Engine.Step();
			AssertPlayable();
		}

		[Fact]
		public void ALessonDragCountsOnlyInItsDirectionAndBeyondFiveUnits()
		{
			BootAt(1);
			Engine.Run(0.5f);
			// Each of these drags is either too short, leans off the horizontal, or points the
			// wrong way. After each one the box must stay on Tutorial1Step2 and the counter on 20;
			// the later (-6, 3) drag is accepted.
			Vector2[] refused = { new Vector2(-5f, 0f), new Vector2(-6f, 7f), new Vector2(6f, 0f), new Vector2(0f, -10f) };
			foreach (Vector2 d in refused)
			{
				Assert.Null(PlayerInput.Drag("tutorial1Boxes", d.x, d.y));
				Engine.Run(0.5f);
				Assert.Equal("Tutorial1Step2", Box("tutorial1Boxes").actionStep);
				Assert.Equal("20", Moves());
			}
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -6f, 3f));
			// An accepted drag removes the box at once, and the counter reads 19 once the board
			// settles.
			Assert.Null(GameObject.Find("tutorial1Boxes"));
			Assert.True(Engine.RunUntil(Settled, 20f));
			Assert.Equal("19", Moves());
		}

		[Fact]
		public void TheSecondSwapOfALessonWaitsUntilTheBoardHasSettled()
		{
			BootAt(1);
			Engine.Run(0.5f);
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -10f, 0f));
			Assert.True(Engine.RunUntil(() => Hint() == "tut_lvl1_phase2", 5f));
			// A drag while the board is still moving is ignored: the step stays Tutorial1Step3 and
			// no move is spent. The same drag after settling goes through and leaves 18.
			Assert.False(Settled());
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -10f, 0f));
			Assert.Equal("Tutorial1Step3", Box("tutorial1Boxes").actionStep);

			Assert.True(Engine.RunUntil(Settled, 20f));
			Assert.Equal("19", Moves());
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -10f, 0f));
			Assert.True(Engine.RunUntil(() => GameObject.Find("tutorialCircle") != null, 5f));
			Assert.Equal("18", Moves());
		}

		[Fact]
		public void ThirdLessonSwapsDownThenLeftAndEndsWithItsSecondSwap()
		{
			BootAt(3);
			PlayFromMap(3);
			Engine.Run(0.5f);
			Assert.Equal("tut_lvl3", Hint());
			// The downward drag on the box aimed at field 52 must put that field's jewel on field
			// 64 within a tenth of a second.
			Assert.Equal(52, Box("tutorial3Boxes").targetField);
			int above = Board.GetFieldById(52).JewelId();
			Assert.Null(PlayerInput.Drag("tutorial3Boxes", 0f, -10f));
			Engine.Run(0.1f);
			Assert.Equal(above, Board.GetFieldById(64).JewelId());
			Assert.True(Engine.RunUntil(() => Hint() == "tut_lvl3_phase2" && Settled(), 20f));

			// The leftward second swap ends the lesson at once: the Tutorials object is gone and
			// the counter shows 22.
			Assert.Null(PlayerInput.Drag("tutorial1Boxes", -10f, 0f));
			Engine.Run(0.5f);
			Assert.Null(GameObject.Find("Tutorials"));
			Assert.Equal("22", Moves());
			AssertPlayable();
		}

		[Fact]
		public void ABoosterLessonUsesTheBoosterOnItsFieldAndLeavesTheStockAlone()
		{
			BootAt(1);
			PlayAs(19);
			Engine.Run(0.5f);
			Assert.Equal("tut_lvl19", Hint());
			// Records the bomb stock and the jewel on field 31. After two circle taps that jewel
			// is gone, yet the stock is unchanged and the counter still shows 20.
			int stock = GameController.Instance.boosters["bomb"].userCount;
			Jewel target = Board.GetJewelByFieldId(31);
			Assert.Null(PlayerInput.Tap("tutorialCircle"));
			Assert.Equal("tut_lvl19_phase2", Hint());
			Assert.Null(PlayerInput.Tap("tutorialCircle"));
			Assert.True(Engine.RunUntil(Settled, 20f));
			Assert.DoesNotContain(target, Board.jewels.Values);
			Assert.Equal(stock, GameController.Instance.boosters["bomb"].userCount);
			Assert.Equal("20", Moves());
			AssertPlayable();
		}

		[Fact]
		public void StarBombLessonCirclesTheBombsThatFlewIn()
		{
			BootAt(1);
			// Turns on the star bomb boost before level 26 starts; three seconds later exactly
			// three circles under Tutorials must be in their "close" step.
			GameController.Instance.starBombBoost = true;
			PlayAs(26);
			Engine.Run(3f);
			int circles = 0;
			foreach (TutorialCircleManager c in GameObject.Find("Tutorials").GetComponentsInChildren<TutorialCircleManager>())
			{
				circles += c.actionStep == "close" ? 1 : 0;
			}
			Assert.Equal(3, circles);
		}

		[Fact]
		public void TheLargeCircleOfLessonThirtyFourClosesItOnATap()
		{
			BootAt(1);
			PlayAs(34);
			Engine.Run(0.5f);
			Assert.Equal("Tutorial.T34.Step1", Hint());
			// The first tap leads to step 2 after four seconds, and a second tap ends the lesson.
			Assert.Null(PlayerInput.Tap("tutorialCircle"));
			Engine.Run(4f);
			Assert.Equal("Tutorial.T34.Step2", Hint());
			Assert.Null(PlayerInput.Tap("tutorialCircle"));
			Engine.Step();
			Engine.Step();
			AssertPlayable();
		}

		[Fact]
		public void ClosingTheLessonThatStopsTheClockStartsItAgain()
		{
			BootAt(1);
			PlayAs(91);
			Engine.Run(0.5f);
			// In level 91 the first tap on the panel leaves the time scale at 0 three seconds
			// later; the second tap closes the lesson and sets it back to 1.
			Assert.Null(PlayerInput.Tap("Tutorials"));
			Engine.Run(3f);
			Assert.Equal(0f, Time.timeScale);
			Assert.Null(PlayerInput.Tap("Tutorials"));
			Engine.Step();
			Engine.Step();
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void ALevelWithoutALessonHidesThePanel()
		{
			BootAt(1);
			// Level 6 played directly must show no Tutorials object after a second, and must still
			// take a normal move.
			PlayAs(6);
			Engine.Run(1f);
			Assert.Null(GameObject.Find("Tutorials"));
			AssertPlayable();
		}

		[Fact]
		public void MapLessonLeadsIntoLevelTwoWhoseLessonClosesOnATap()
		{
			BootAt(1);
			WinLevelOne();
			// Closing the dialog shown after the level-one win lets the map lesson's circle
			// appear. Tapping the circle opens the level-2 dialog with the prelevel lesson
			// inactive.
			Assert.Null(PlayerInput.Tap("LevelDialogPhone(Clone)/CloseButton"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("TutorialCircle") != null, 5f));
			Engine.Run(0.5f);
			Assert.Null(PlayerInput.Tap("TutorialCircle"));
			Engine.Run(1f);
			Assert.Equal("2", DialogsController.Instance.GetLevelDialog().levelNumber.text);
			Assert.False(DialogsController.Instance.dialogs.prelevelTutorial.gameObject.activeSelf);
			Assert.Null(PlayerInput.Tap("PlayButton"));
			Assert.True(Engine.RunUntil(LevelReady, 60f));
			Engine.Run(0.5f);
			Assert.Equal(2, GameLevelController.Instance.levelId);
			Assert.Equal("tut_lvl2_moves", Hint());

			// Level 2's lesson closes on a single tap of the panel.
			Assert.Null(PlayerInput.Tap("Tutorials"));
			Engine.Step();
			Engine.Step();
			AssertPlayable();
		}

		[Fact]
		public void TheMapLessonWaitsUntilNoDialogIsOpen()
		{
			BootAt(1);
			WinLevelOne();
			// While LevelDialogPhone stays open, no circle appears for five seconds; it shows only
			// after the dialog is closed, with OpenedDialogs at 0.
			Assert.True(Opened("LevelDialogPhone"));
			Engine.Run(5f);
			Assert.Null(GameObject.Find("TutorialCircle"));

			Assert.Null(PlayerInput.Tap("LevelDialogPhone(Clone)/CloseButton"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("TutorialCircle") != null, 10f));
			Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
		}

		[Fact]
		public void LevelEightsBoosterLessonPicksAFreeColourBoxWhoseLessonSwapClearsAColour()
		{
			BootAt(8);
			Assert.True(Tap(GameController.Instance.mapBackground.iconsManagers[8]));
			Engine.Run(1f);
			// Two taps on the prelevel box, a second apart, start the level. The wait ends once
			// the hint is tut_lvl8_in_game and field 65 holds a colour box.
			Assert.Null(PlayerInput.Tap("PrelevelTutorial/tutorial1Boxes"));
			Engine.Run(1f);
			Assert.Null(PlayerInput.Tap("PrelevelTutorial/tutorial1Boxes"));
			Assert.True(Engine.RunUntil(() => Hint() == "tut_lvl8_in_game" && Board.GetJewelByFieldId(65).jewelType == JewelTypes.colorbox, 60f));
			Assert.Equal("Tutorial8Step2a", Box("tutorial3Boxes").actionStep);
			Jewel colourBox = Board.GetJewelByFieldId(65);
			int colour = Board.GetJewelByFieldId(77).visualType;
			// Collects every plain jewel of field 77's colour before the swap; the test expects
			// more than ten of them and a coin balance of 500.
			List<Jewel> ofThatColour = new List<Jewel>(Board.jewels.Values).FindAll(j => j.jewelType == JewelTypes.standart && j.visualType == colour);
			Assert.True(ofThatColour.Count > 10);
			Assert.Equal(500, UserController.Instance.Coins);

			// The downward drag must remove the colour box and every collected jewel, leaving the
			// counter at 24.
			Assert.Null(PlayerInput.Drag("tutorial3Boxes", 0f, -10f));
			Assert.True(Engine.RunUntil(Settled, 20f));
			Assert.DoesNotContain(colourBox, Board.jewels.Values);
			Assert.All(ofThatColour, j => Assert.DoesNotContain(j, Board.jewels.Values));
			Assert.Equal("24", Moves());
			AssertPlayable();
		}

		[Fact]
		public void ATapBesideThePrelevelBoxOnlyPulsesIt()
		{
			BootAt(8);
			Assert.True(Tap(GameController.Instance.mapBackground.iconsManagers[8]));
			Engine.Run(1f);
			LevelDialog dialog = DialogsController.Instance.GetLevelDialog();
			GameObject box = GameObject.Find("PrelevelTutorial/tutorial1Boxes");
			// Keeps the box's scale so the test can see that a tap beside the box only changes it
			// briefly and selects nothing; a tap on the box itself selects the booster.
			Vector3 size = box.transform.localScale;

			Assert.Null(PlayerInput.Tap("PrelevelTutorial"));
			Engine.Run(0.1f);
			Assert.NotEqual(size, box.transform.localScale);
			Engine.Run(1f);
			Assert.Equal(size, box.transform.localScale);
			Assert.False(dialog.colorBoxBooster.selected);

			Assert.Null(PlayerInput.Tap("PrelevelTutorial/tutorial1Boxes"));
			Engine.Run(1f);
			Assert.True(dialog.colorBoxBooster.selected);
		}
	}
}
