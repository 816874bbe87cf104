/*
 * Builds the level dialog each time it opens. InitDialog reads the level, initialises the three
 * pre-level booster buttons, shows either the prelevel panel or the results panel depending on
 * mode, and then fills the player rows. DialogOpened starts a booster tutorial on the prelevel of
 * levels 8, 17 or 26, but only when that level is the user's max level. Booster selections flow
 * through BoostersChanged into GameController.selectedBoostersCost, which PlayButtonClicked checks
 * against coins before it applies the boosters and loads the level scene. levelID and mode must be
 * set before InitDialog runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level dialog. In "prelevel" mode it shows the level, its target, the friends' scores and the
/// pre-level boosters, and Play starts the level. In any other mode it shows the result of the level
/// just played (GameController.levelFinished*) through LevelResultsManager.
/// </summary>
public class LevelDialog : DialogsParent
{
	public UILabel levelNumber;
	public UILabel target;
	public GameObject prelevelPanel;
	public LevelResultsManager results;
	public Player[] players;

	public PreLevelBoosterManager colorBoxBooster;
	public PreLevelBoosterManager addMovesBooster;
	public PreLevelBoosterManager starBombBooster;

	public UISprite characters_win;
	public UISprite professor_win;
	public UISprite professor_fail;

	public bool isForPhone;

	[HideInInspector]
	public int levelID;
	[HideInInspector]
	public string mode;
	[HideInInspector]
	public LevelIconManager levelIcon;
	[HideInInspector]
	public string status;
	[HideInInspector]
	public int stars;
	[HideInInspector]
	public bool playerClickable = true;

	public override void InitDialog()
	{
		base.InitDialog();
		playerClickable = true;
		Level level = GameController.Instance.GetLevel(levelID);
		levelNumber.text = levelID.ToString();
		// The target label shows the level's gemsNo count.
		target.text = level.gemsNo.ToString();

		colorBoxBooster.Init(this, Boosters.colorbox);
		addMovesBooster.Init(this, Boosters.addmoves);
		starBombBooster.Init(this, Boosters.starbomb);
		// All three boosters were just unselected by Init, so this resets the shared cost to 0 and
		// refreshes the coins counter.
		BoostersChanged();

		characters_win.enabled = false;
		professor_win.enabled = false;
		professor_fail.enabled = false;
		// Any mode other than exactly "prelevel", including null or empty, opens the results view.
		bool prelevel = mode == "prelevel";
		NGUITools.SetActive(prelevelPanel, prelevel);
		NGUITools.SetActive(results.gameObject, !prelevel);
		if (!prelevel)
		{
			// status and stars are copied from GameController before results.Init, which is passed
			// this dialog.
			status = GameController.Instance.levelFinishedStatus;
			stars = GameController.Instance.levelFinishedStars;
			results.Init(this);
		}
		FillPlayers(level);
	}

	public override void DialogOpened()
	{
		base.DialogOpened();
		// Returns unless all three hold: prelevel mode, the user's furthest level, and level 8, 17
		// or 26. For example, replaying level 8 with maxLevel 10 shows no tutorial.
		if (mode != "prelevel" || levelID != UserController.Instance.maxLevel || (levelID != 8 && levelID != 17 && levelID != 26))
		{
			return;
		}
		PreLevelTutorialPanelManager tutorial = DialogsController.Instance.dialogs.prelevelTutorial;
		// The back-reference is set before any of the three tutorial coroutines starts.
		tutorial.levelDialog = this;
		if (levelID == 8)
		{
			StartCoroutine(tutorial.StartTutorial8());
		}
		else if (levelID == 17)
		{
			StartCoroutine(tutorial.StartTutorial17());
		}
		else
		{
			StartCoroutine(tutorial.StartTutorial26());
		}
	}

	public override void DoAction(string actionType = "")
	{
		// Clicks are ignored while dialogClickAllowed is false, which PlayButtonClicked sets
		// before leaving.
		if (!dialogClickAllowed)
		{
			return;
		}
		if (actionType == "play")
		{
			PlayButtonClicked();
		}
		else
		{
			// Any action other than "play" closes the dialog.
			DialogsController.Instance.Close(gameObject, true);
		}
	}

	protected override void ResetDialog()
	{
		// Selections are cleared and the cost recomputed, so a stale cost does not remain in
		// GameController.
		colorBoxBooster.selected = false;
		addMovesBooster.selected = false;
		starBombBooster.selected = false;
		BoostersChanged();
	}

	public void BoostersChanged()
	{
		// Each Cost is 0 unless the booster is selected, not free and out of stock. For example,
		// two paid selections priced 100 and 200 give 300.
		GameController.Instance.selectedBoostersCost = colorBoxBooster.Cost + addMovesBooster.Cost + starBombBooster.Cost;
		if (GameController.Instance.coinsButton != null)
		{
			// Coins are not deducted here; only Apply in PlayButtonClicked subtracts them.
			GameController.Instance.coinsButton.Counter = UserController.Instance.Coins;
		}
	}

	public void PlayButtonClicked()
	{
		// Lives are checked first: with no lives and no unlimited time left, the lives shop opens
		// and the coin check never runs.
		if (UserController.Instance.lives < 1 && UserController.Instance.unlimTimeLeft <= 0)
		{
			BuyLivesDialog livesShop = DialogsController.Instance.GetBuyExtraLivesDialog();
			DialogsController.Instance.Show(livesShop.gameObject, true, true);
			return;
		}
		if (GameController.Instance.selectedBoostersCost > UserController.Instance.Coins)
		{
			BuyCoinsDialog coinsShop = DialogsController.Instance.GetBuyExtraDialog();
			DialogsController.Instance.Show(coinsShop.gameObject, true, true);
			return;
		}
		// Further clicks are blocked before paying, so a second tap cannot apply the boosters
		// twice.
		dialogClickAllowed = false;

		PreLevelBoosterManager[] boosters = { colorBoxBooster, addMovesBooster, starBombBooster };
		for (int i = 0; i < boosters.Length; i++)
		{
			boosters[i].Apply();
		}
		// The cost is zeroed after Apply, because the coins have already been subtracted.
		GameController.Instance.selectedBoostersCost = 0;

		GameController.Instance.startLevel = levelID;
		UserController.Instance.currentLevel = levelID;
		UserController.Instance.attemptsPerSession++;
		if (GameController.Instance.mapBackground != null)
		{
			// The map's horizontal position is stored only when a map background exists.
			GameController.Instance.backMapPosition = GameController.Instance.mapBackground.transform.localPosition.x;
		}
		DialogsController.Instance.CloseImmediately(gameObject);
		GameController.Instance.LoadLevel("LevelScene");
	}

	private void FillPlayers(Level level)
	{
		Dictionary<string, Friend> friends = GameController.Instance.friends;
		string myId = UserController.Instance.fbID;
		// The user's own row comes first when the user is on Facebook; after it come friends who
		// have a score on this level.
		List<FriendPoints> rows = new List<FriendPoints>();
		if (UserController.Instance.isFB)
		{
			// If the friends dictionary lacks the user, a Friend is built from fbID and fbNAME.
			Friend me = friends != null && friends.ContainsKey(myId) ? friends[myId] : new Friend(myId, UserController.Instance.fbNAME);
			rows.Add(new FriendPoints(me, 0, level.userTopScore, true));
		}
		if (friends != null)
		{
			foreach (KeyValuePair<string, Friend> pair in friends)
			{
				Friend friend = pair.Value;
				// Skips the user, friends without the game installed, and friends with no score on
				// this level.
				if (friend.fid != myId && friend.installed && friend.score != null && friend.score.ContainsKey(levelID))
				{
					rows.Add(new FriendPoints(friend, 0, friend.score[levelID]));
				}
			}
		}
		// Rows are sorted by points, highest first. List.Sort is unstable, so equal scores keep no
		// fixed order.
		rows.Sort((a, b) => b.points.CompareTo(a.points));

		// shown collects the fids already listed and is passed to every later GetFriendForInvite
		// call.
		List<string> shown = new List<string>();
		for (int i = 0; i < rows.Count; i++)
		{
			// Ranks are 1-based and follow the sorted order.
			rows[i].number = i + 1;
			shown.Add(rows[i].friend.fid);
		}
		// Each slot is reset, then filled with a ranked row if there is one, otherwise with an
		// invite candidate for Facebook users, otherwise left with a null friend. With 2 rows and
		// 4 slots, slots 2 and 3 try invites.
		for (int i = 0; i < players.Length; i++)
		{
			players[i].dialog = this;
			players[i].inviteIt = false;
			players[i].friend = null;
			if (i < rows.Count)
			{
				players[i].friend = rows[i];
			}
			else if (UserController.Instance.isFB)
			{
				Friend invite = Friend.GetFriendForInvite(shown);
				if (invite != null)
				{
					// The invited fid joins shown before the next slot asks for a candidate.
					shown.Add(invite.fid);
					players[i].friend = new FriendPoints(invite, 0, 0);
					players[i].inviteIt = true;
				}
			}
			// Init runs for every slot, including those left with a null friend.
			players[i].Init();
		}
	}
}
