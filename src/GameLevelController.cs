/*
 * Runs one level. StartLevel reads the chosen level from GameController, applies pre-level
 * boosters, builds the board through JewelsController and logs the start. DoLevelFinish scores the
 * result, writes it back to GameController for the map, saves it and shows the finish animation.
 * Tutorials starts a per-level lesson found by reflection, and Update restores normal time once a
 * closable lesson panel is destroyed. The levelSaved preference holds the level id while a level
 * runs and 0 after it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// State of the level being played (moves, score, key parts) and its start and finish. Lives for
/// one LevelScene, like JewelsController.
/// </summary>
public class GameLevelController : MonoBehaviour
{
	private static GameLevelController instance;

	public int levelId;
	public float fieldSize = 80f;
	public int gems;
	public int movesLeft;
	public int movesLeftForStats;
	public int levelScores;
	public int keyParts;
	public int keyPartsCollected;
	public string keyType;
	public bool inited;
	public bool touchAllowed;
	public bool backgroundInited;
	public bool isBuyer;
	public bool addMovesGiftUsed;

	public PlayArea playArea;
	public MovesCounter movesCounter;
	public PointsCounter pointsCounter;
	public OnDemandBoosters onDemandBoosters;
	public TutorialPanelManager tutorialsManager;

	private bool finished;
	private GameObject closableTutorial;

	public static GameLevelController Instance
	{
		get
		{
			// Created on first access and registered with GameController as its level controller
			// object.
			if (instance == null)
			{
				GameObject container = new GameObject();
				instance = container.AddComponent<GameLevelController>();
				container.name = "GameLevelController";
				GameController.Instance.gameLevelController = container;
			}
			return instance;
		}
	}

	public void StartLevel()
	{
		levelId = GameController.Instance.startLevel;
		Level level = GameController.Instance.GetLevel(levelId);
		gems = level.gemsNo;
		movesLeft = level.moves;
		keyType = level.key;
		levelScores = 0;
		keyPartsCollected = 0;
		GameController.Instance.fieldSize = Mathf.RoundToInt(fieldSize);

		List<Booster> boosters = new List<Booster>();
		AddPrelevelBooster(boosters, GameController.Instance.colorBoxBoost, Boosters.colorbox);
		AddPrelevelBooster(boosters, GameController.Instance.starBombBoost, Boosters.starbomb);
		// addmoves is consumed and adds Config.extra_moves even when no booster data is found,
		// since AddPrelevelBooster returns the selection flag; e.g. 20 moves become 25.
		if (AddPrelevelBooster(boosters, GameController.Instance.addMovesBoost, Boosters.addmoves))
		{
			GameController.Instance.addMovesBoost = false;
			movesLeft += Config.extra_moves;
		}

		JewelsController.Instance.Init(level.layout, level.layoutTutor);
		// Read after JewelsController.Init, which fills the level map's amulets.
		keyParts = JewelsController.Instance.levelMap.amulets.Count;

		playArea.amuletManager.Init();
		pointsCounter.SetCounter(0);
		PlayerPrefs.SetInt("levelSaved", levelId);
		PlayerPrefs.Save();
		StatsController.Instance.log_level_start(levelId, boosters);
	}

	private bool AddPrelevelBooster(List<Booster> list, bool selected, Boosters name)
	{
		Booster b;
		if (selected && GameController.Instance.boosters != null && GameController.Instance.boosters.TryGetValue(name.ToString(), out b))
			list.Add(b);
		return selected;
	}

	/// <summary>
	/// Starts the level's lesson, if it has one, once the pre-level boosters have landed (lessons
	/// point at them).
	/// </summary>
	public IEnumerator Tutorials()
	{
		if (tutorialsManager == null)
			yield break;
		// Only a public method named after the level id matches, e.g. StartTutorial3 for level 3,
		// and it must return an IEnumerator for the cast below.
		MethodInfo lesson = typeof(TutorialPanelManager).GetMethod("StartTutorial" + levelId);
		if (lesson == null)
		{
			NGUITools.SetActive(tutorialsManager.gameObject, false);
			yield break;
		}
		if (JewelsController.Instance.levelMap.toBoostersList.Count > 0)
		{
			yield return new WaitForSeconds(1f);
		}
		NGUITools.SetActive(tutorialsManager.gameObject, true);
		tutorialsManager.StartCoroutine((IEnumerator)lesson.Invoke(tutorialsManager, null));
	}

	/// <summary>
	/// The lesson panel can now be tapped away; once it is gone the game runs at normal speed again
	/// (a lesson may have stopped the clock).
	/// </summary>
	public void ResetTutorial(GameObject tutorialPanel)
	{
		closableTutorial = tutorialPanel;
	}

	private void Update()
	{
		// ReferenceEquals still sees the held reference while Unity's bool check turns false once
		// the object is destroyed, so this fires only after the panel goes away.
		if (!ReferenceEquals(closableTutorial, null) && !closableTutorial)
		{
			closableTutorial = null;
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// The level is won when every key part was collected and the score reached the first star.
	/// </summary>
	public void DoLevelFinish()
	{
		// Later calls, such as the exit dialog's, do nothing once the level has finished.
		if (finished)
			return;
		finished = true;
		touchAllowed = false;
		JewelsController.Instance.allowPlayerSwap = false;
		JewelsController.Instance.enabled = false;

		Level level = GameController.Instance.GetLevel(levelId);
		int stars = 0;
		for (int i = 0; i < level.stars.Length; i++)
		{
			// Counts each threshold above zero that the score reached; e.g. thresholds 1000, 2000
			// and 3000 with 2500 points give 2 stars.
			if (level.stars[i] > 0 && levelScores >= level.stars[i])
				stars++;
		}
		// A level with no key parts never counts as cleared, so it cannot succeed.
		bool cleared = keyParts > 0 && keyPartsCollected == keyParts;
		bool success = cleared && stars > 0;
		if (success)
		{
			FacebookController.Instance.DoCompleteLevelCall(levelId, levelScores, stars);
			if (levelScores > level.userTopScore)
				FacebookController.Instance.DoHighscoreCall(levelScores);
		}

		GameController gc = GameController.Instance;
		gc.levelFinished = levelId;
		gc.levelFinishedStars = success ? stars : 0;
		gc.levelFinishedPoints = levelScores;
		gc.levelFinishedStatus = success ? "success" : "fail";
		gc.levelPartsToSave = keyParts;
		gc.levelPartsSaved = keyPartsCollected;
		PlayerPrefs.SetInt("levelSaved", 0);
		PlayerPrefs.Save();

		ServerController.Instance.SaveLevelResults(levelId, levelScores, gc.levelFinishedStars, success, 0, 0);
		if (success)
			StatsController.Instance.log_succes_level(levelId, stars, levelScores, movesLeftForStats, isBuyer);
		else
		{
			// A fail with all key parts collected is logged as "stars" and any other fail as
			// "moves"; only failures cost a life.
			StatsController.Instance.log_fail_level(levelId, cleared ? "stars" : "moves");
			ServerController.Instance.RemoveLive();
		}

		DialogsController.Instance.dialogs.finishLevelAnimationManager.Show(success, stars);
	}
}
