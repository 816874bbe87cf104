// Part of the stand-in for the Unity player: the scene table. Engine scenes are not written; for each
// scene the game loads this lists the root objects, their names, children and components (by type name,
// resolved at run time, so a class that does not exist yet is skipped with a warning), as the scene
// files would have held them. Inspector fields left out are filled by SceneMaker.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerStandIn
{
	public static class SceneTable
	{
		private static List<GameObject> lastBuilt = new List<GameObject>();

		private static readonly string[] languages = { "English", "German", "French", "Portuguese", "Italian", "Greek", "Spanish", "Turkish", "Swedish", "Dutch", "Norwegian" };
		private static readonly string[] languageCodes = { "en", "de", "fr", "pt", "it", "el", "es", "tr", "sv", "nl", "nb" };

		/// <summary>Makes scene loads build from this table and send "MakePixelPerfect" once to a loaded
		/// scene's objects (the UI kit's start-up pass, which the Loader waits for).</summary>
		public static void Install()
		{
			Engine.SceneBuilder = Build;
			Engine.SceneLoaded = delegate(string scene)
			{
				foreach (GameObject root in lastBuilt)
				{
					if (root && root.activeInHierarchy)
					{
						root.BroadcastMessage("MakePixelPerfect");
					}
				}
			};
		}

		public static void Build(string scene)
		{
			List<SceneNode> roots = Roots(scene);
			if (roots == null)
			{
				// Unity does not load a scene that is absent from its build; here nothing is built
				// and only this line is logged.
				Engine.Log("[Player] no scene " + scene + " in the scene table");
				roots = new List<SceneNode>();
			}
			lastBuilt = SceneMaker.BuildAll(roots);
		}

		private static SceneNode N(string name, params string[] components)
		{
			return new SceneNode(name, components);
		}

		/// <summary>A tooltip whose panel (hidden and shown by it) is on its own object, over its text.</summary>
		private static SceneNode Tooltip(string name)
		{
			return N(name, "TooltipManager", "UIPanel");
		}

		private static SceneNode Button(string name, string action)
		{
			return N(name, "DialogActionButtonManager", "BoxCollider", "UISprite").Set("actionName", action);
		}

		public static List<SceneNode> Roots(string scene)
		{
			switch (scene)
			{
				case "StartScene":
					return Common(scene, StartScene());
				case "MapScene":
					return Common(scene, MapScene());
				case "LevelScene":
					return Common(scene, LevelScene());
				case "PromoScene":
				case "PromoNoLives":
					return Common(scene, new List<SceneNode> { N("PromoScene", "Loader").Set("topPanel", N("TopPanel").Off()) });
			}
			return null;
		}

		private static List<SceneNode> Common(string scene, List<SceneNode> own)
		{
			List<SceneNode> roots = new List<SceneNode>();
			roots.Add(N("Controllers").Once());
			roots.Add(N("UI Root", "UIRoot"));
			roots.Add(N("Root", "RootManager").Set("currentSceneName", scene).Set("mainCamera", N("Camera", "Camera").Set("enabled", false)));
			roots.AddRange(own);
			roots.Add(DialogsPanel(scene));
			return roots;
		}

		#region Scenes

		private static List<SceneNode> StartScene()
		{
			SceneNode capsule = N("LoadingCapsule", "LoaderCapsuleManager");
			return new List<SceneNode>
			{
				N("StartScene", "Loader").Set("topPanel", N("TopPanel").Off()),
				N("FirstLoader", "FirstLoaderManager").Set("loadingCapsule", capsule),
				N("MusicManager", "MusicManager", "AudioSource")
			};
		}

		private static List<SceneNode> MapScene()
		{
			SceneNode friendPrefab = N("LeveliconFriend", "LeveliconFriendManager")
				.Set("button", N("Button", "FriendIconButtonManager", "BoxCollider", "UISprite")).AsPrefab();
			SceneNode iconPrefab = N("Levelicon", "LevelIconManager", "BoxCollider").Set("leveliconFriendPrefab", friendPrefab).AsPrefab();
			SceneNode settings = N("SettingsButton", "SettingsPanelSwitcher", "BoxCollider", "UISprite");
			SceneNode settingsPanel = N("SettingsPanel").Off().Add(
				N("LanguageButton", "LanguageButtonManager", "BoxCollider").Set("settingsButton", "@SettingsButton").Set("flagMaterials", languages),
				N("ContactUsButton", "ContactUsButtonManager", "BoxCollider").Set("settingsButton", "@SettingsButton"),
				N("ConsoleButton", "ConsoleButtonManager", "BoxCollider").Set("settingsButton", "@SettingsButton"));
			settings.Set("panel", settingsPanel);
			SceneNode tooltips = N("CampTooltips", "CampStoryTrophiesTooltips").Set("tooltip", Tooltip("tooltip"));
			SceneNode[] campItems = new SceneNode[10];
			for (int i = 0; i < campItems.Length; i++)
			{
				campItems[i] = N("Item" + (i + 1), "CampItemManager", "BoxCollider", "UISprite").Set("spriteName", "camp_item" + (i + 1)).Set("manager", "@Camp").Set("collider", "@Camp/Item" + (i + 1));
			}
			SceneNode camp = N("Camp", "CampManager").Off().Set("items", campItems).Set("tooltip", Tooltip("tooltip"))
				.Set("background1", N("Background1", "UITexture", "BoxCollider")).Set("background2", N("Background2", "UITexture", "BoxCollider"))
				.Set("closeButton", N("CloseButton", "CampCloseButtonManager", "BoxCollider").Set("map", "@Map").Set("camp", "@Camp"));
			SceneNode topPanel = N("TopPanel").Off().Add(
				N("CoinsButton", "CoinsButtonManager", "BoxCollider").Set("tooltip", Tooltip("tooltip")),
				N("CashButton", "CashButtonManager", "BoxCollider"),
				N("LivesButton", "LivesManager", "BoxCollider").Set("tooltip", Tooltip("tooltip")),
				N("GiftsButton", "GiftsIconManager", "BoxCollider").Set("tooltip", Tooltip("tooltip")),
				N("FreeCoins", "FreeCoinsManager", "BoxCollider").Set("animateCoin", N("animateCoin", "UIPanel").Off().Add(N("coin", "UISprite").Set("spriteName", "coin_price_icon"))),
				N("FacebookButton", "FacebookButtonManager", "BoxCollider", "UISprite"),
				N("FacebookLogout", "FacebookLogoutManager", "BoxCollider"),
				N("LikeButton", "LikeButtonManager", "BoxCollider"),
				settings,
				N("CampButton", "CampIconManager", "BoxCollider").Set("map", "@Map").Set("camp", camp).Set("tooltipManager", tooltips),
				N("StoryButton", "StoryIconManager", "BoxCollider").Set("story", N("Story", "StoryManager").Off()).Set("tooltipManager", "@CampTooltips"),
				N("TrophiesButton", "TrophiesIconManager", "BoxCollider").Set("tooltipManager", "@CampTooltips"),
				N("ConsoleDebugButton", "DebugConsoleButton", "BoxCollider"),
				N("LogoutDebugButton", "DebugFBlogoutButton", "BoxCollider"));
			return new List<SceneNode>
			{
				N("MapScene", "Loader", "Console").Set("topPanel", topPanel),
				N("Map", "MapBackgroundInit", "UIDragObject", "BoxCollider").Set("levelsAreas", 90).Set("levelIconPrefab", iconPrefab)
					.Set("mapBackgroundUIDrag", "@Map").Set("UIDragObject.target", "@Map")
					.Set("moreLevels", N("MoreLevels", "UISprite").Set("enabled", false))
					.Set("panel", N("MapPanel", "UIPanel").Set("clipRange", new Vector4(Screen.width * 0.5f, 0f, Screen.width, Screen.height))),
				camp,
				tooltips,
				N("MusicManager", "MusicManager", "AudioSource").Set("clip", "map_music").Set("loop", true)
			};
		}

		private static List<SceneNode> LevelScene()
		{
			// A board piece's sprite is a cell (GameLevelController.fieldSize) wide and high.
			SceneNode jewel = N("Jewel", "JewelManager", "BoxCollider", "UISprite").Set("width", 80).Set("height", 80)
				.Set("overHolder", N("OverHolder").Add(N("SpriteOver", "UISprite", "UISpriteAnimation")))
				.Set("spriteOver", "@OverHolder/SpriteOver").Set("spriteOverAnim", "@OverHolder/SpriteOver")
				.Set("spriteOver2", N("SpriteOver2", "UISprite", "UISpriteAnimation")).Set("spriteOverAnim2", "@Jewel/SpriteOver2").AsPrefab();
			string[] boosterNames = { "bomb", "breakice", "steal", "swap", "unlock" };
			SceneNode[] boosters = new SceneNode[boosterNames.Length];
			for (int i = 0; i < boosters.Length; i++)
			{
				boosters[i] = N("Booster_" + boosterNames[i], "BoosterIngameIconManager", "BoxCollider").Set("boosterName", boosterNames[i])
					.Set("tooltip", Tooltip("tooltip")).Set("tooltipHover", Tooltip("tooltipHover"));
			}
			return new List<SceneNode>
			{
				N("LevelScene", "Loader").Set("topPanel", N("TopPanel").Off().Add(
					N("EndLevelButton", "EndLevelButtonManager", "BoxCollider").Set("settingsButton", N("SettingsButton", "SettingsPanelSwitcher", "BoxCollider")))),
				N("PlayArea", "PlayArea")
					.Set("jewelPrefab", jewel)
					.Set("fieldPrefab", N("Field", "FieldManager", "UISprite").Set("width", 80).Set("height", 80).AsPrefab())
					.Set("weaponBombPrefab", N("WeaponBomb", "WeaponBombManager", "UISprite").Set("spriteName", "weapon_bomb").Set("width", 80).Set("height", 80).AsPrefab())
					.Set("starBombPartManager", N("StarBombPart", "StarBombPartManager", "UISprite").AsPrefab())
					.Set("flyScorePrefab", N("FlyScore", "FlyScoreManager").AsPrefab())
					.Set("tutorialsManager", N("Tutorials", "TutorialPanelManager", "BoxCollider").Off()
						.Set("background", N("Background", "UISprite", "BoxCollider"))
						.Set("tutorialCircle", N("tutorialCircle", "TutorialCircleManager", "BoxCollider").Off())
						.Set("tutorialCircle2", N("tutorialCircle2", "TutorialCircleManager", "BoxCollider").Off())
						.Set("tutorial1Boxes", N("tutorial1Boxes", "TutorialIngameBoxesManager", "BoxCollider").Off())
						.Set("tutorial2Boxes", N("tutorial2Boxes", "TutorialIngameBoxesManager", "BoxCollider").Off())
						.Set("tutorial3Boxes", N("tutorial3Boxes", "TutorialIngameBoxesManager", "BoxCollider").Off()))
					.Set("amuletManager", N("Amulet", "AmuletManager").Set("amuletParts", 3)),
				N("MovesCounter", "MovesCounter"),
				N("PointsCounter", "PointsCounter"),
				N("OnDemandBoosters", "OnDemandBoosters").Set("boosters", boosters),
				N("LevelBackground", "LevelBackgroundInit").Set("backgroundSprite", N("BackgroundSprite", "UITexture")),
				N("MusicManager", "MusicManager", "AudioSource")
			};
		}

		#endregion

		#region Dialogs

		/// <summary>"DialogsPanel" with its Dialogs: one inactive window per dialog class of the game,
		/// named after the class, with the buttons the class acts on.</summary>
		private static SceneNode DialogsPanel(string scene)
		{
			List<SceneNode> windows = new List<SceneNode>();
			Type dialogBase = SceneMaker.Resolve("DialogsParent");
			if (dialogBase != null)
			{
				foreach (Type t in dialogBase.Assembly.GetTypes())
				{
					if (t.IsSubclassOf(dialogBase) && !t.IsAbstract)
					{
						windows.Add(Window(t.Name));
					}
				}
			}
			SceneNode panel = N("DialogsPanel", "Dialogs", "UIPanel")
				.Set("dialogsWindows", windows.ToArray())
				.Set("dialogsBackground", N("DialogsBackground", "UIPanel").Off())
				.Set("loader", N("Loader", "LoaderManager").Off().Set("backtone", N("backtone", "UISprite").Set("spriteName", "loader_backtone")))
				.Set("prelevelTutorial", N("PrelevelTutorial", "PreLevelTutorialPanelManager", "BoxCollider").Off()
					.Set("arrowBoxBooster", N("ArrowBoxBooster", "ArrowPointerAnimator"))
					.Set("tutorial1Boxes", N("tutorial1Boxes", "TutorialBoxesManager", "BoxCollider").Off())
					.Set("tutorialCircle", N("TutorialCircle", "TutorialPrelevelCircleManager", "BoxCollider").Off()))
				.Set("audioListener", N("AudioListener", "AudioListener"));
			if (scene == "StartScene")
			{
				panel.Set("firstLoader", "@FirstLoader");
			}
			SceneNode success = N("FinishSuccess", "FinishSuccessManager", "BoxCollider");
			foreach (string part in new string[] { "nameplate", "title", "torch", "fire", "leftStar", "centerStar", "rightStar" })
			{
				success.Set(part, N(part, "UISprite").Set("spriteName", part.EndsWith("Star") ? "finish_star" : "finish_" + part).Set("enabled", false));
			}
			panel.Set("finishLevelAnimationManager", scene != "LevelScene" ? null : N("FinishLevelAnimation", "FinishLevelAnimationManager")
				.Set("finishSuccess", success)
				.Set("gameOver", N("GameOver", "GameOverManager", "BoxCollider")));
			return panel;
		}

		private static SceneNode Window(string dialogClass)
		{
			SceneNode w = N(dialogClass == "LevelDialog" ? "LevelDialogPhone" : dialogClass, dialogClass).Off();
			w.Add(Button("CloseButton", "close"));
			switch (dialogClass)
			{
				case "GametypeDialog":
					w.Add(Button("GuestButton", "guest"), Button("FacebookButton", "facebook"));
					break;
				case "ConnectionProblemDialog":
					w.Add(Button("RetryButton", "retry"));
					break;
				case "BuyBoosterDialog":
					w.Add(Button("PurchaseButton", "purchase"), Button("CancelButton", "cancel")).Set("buyButtonCollider", "@BuyBoosterDialog/PurchaseButton");
					break;
				case "BuyMovesDialog":
					w.Add(Button("PurchaseButton", "purchase"), Button("FinishButton", "finish")).Set("movesButtonCollider", "@BuyMovesDialog/PurchaseButton");
					break;
				case "DailyBonusDialog":
					w.Add(Button("OkButton", "ok"), Button("ShareButton", "share"))
						.Set("okButtonCollider", "@DailyBonusDialog/OkButton").Set("okButtonBackground", "@DailyBonusDialog/OkButton")
						.Set("daysBackgrounds", 5).Set("daysTitles", 5).Set("daysNums", 5).Set("daysValues", 5);
					break;
				case "ExitDialog":
					w.Add(Button("ExitButton", "exit"));
					break;
				case "FBloginDialog":
					w.Add(Button("LoginButton", "login"));
					break;
				case "NeedCoinsDialog":
					w.Add(Button("BuyButton", "buy"));
					break;
				case "SelectFriendsDialog":
					w.Add(Button("SendButton", "send"), Button("InviteButton", "invite"))
						.Set("boxPrefab", N("FriendBox", "FriendBoxManager").Off());
					break;
				case "SettingsDialogNew":
					w.Add(Button("SoundButton", "sound"), Button("MusicButton", "music"))
						.Set("soundOff", N("soundOff", "UISprite").Set("spriteName", "sound_off")).Set("musicOff", N("musicOff", "UISprite").Set("spriteName", "music_off"));
					foreach (string code in languageCodes)
					{
						w.Add(Button("Lang" + char.ToUpperInvariant(code[0]) + code.Substring(1), code));
					}
					break;
				case "LevelDialog":
					SceneNode[] players = new SceneNode[4];
					for (int i = 0; i < players.Length; i++)
					{
						players[i] = N("Player" + (i + 1), "Player").Set("button", N("Button", "PlayerLineButtonManager", "BoxCollider"));
					}
					w.Add(Button("PlayButton", "play"), N("InviteAllButton", "InviteAllInLevelManager", "BoxCollider").Set("levelDialog", "@LevelDialogPhone"))
						.Set("isForPhone", true).Set("players", players)
						.Set("colorBoxBooster", N("ColorBoxBooster", "PreLevelBoosterManager", "BoxCollider"))
						.Set("addMovesBooster", N("AddMovesBooster", "PreLevelBoosterManager", "BoxCollider"))
						.Set("starBombBooster", N("StarBombBooster", "PreLevelBoosterManager", "BoxCollider"));
					break;
				case "GiftsDialog":
					w.Set("linePrefab", N("GiftLine", "GiftLineManager").Off().Add(N("AcceptButton", "GiftLineButtonManager", "BoxCollider")));
					break;
				case "TrophiesDialog":
					SceneNode[] holders = new SceneNode[8];
					for (int i = 0; i < holders.Length; i++)
					{
						holders[i] = N("Holder" + (i + 1), "TrophiesHolder", "BoxCollider");
					}
					w.Set("holders", holders).Set("tooltip", Tooltip("tooltip"));
					break;
				case "FreeCoinsDialog":
					w.Add(Button("CollectButton", "collect"));
					break;
				case "BuyCoinsDialog":
					w.Set("extraBoxes", Boxes("CoinsExtraBoxManager", 5));
					break;
				case "BuyLivesDialog":
					w.Set("extraBoxes", Boxes("LivesExtraBoxManager", 4));
					break;
				case "BuyExtraDialog":
					w.Set("extraBoxes", Boxes("ExtraBoxManager", 6)).Set("checkBoxes", 6)
						.Set("button", N("BuyButton", "BuyExtraButtonManager", "BoxCollider"));
					break;
				default:
					w.Add(Button("OkButton", "ok"));
					break;
			}
			return w;
		}

		private static SceneNode[] Boxes(string component, int count)
		{
			SceneNode[] boxes = new SceneNode[count];
			for (int i = 0; i < count; i++)
			{
				boxes[i] = N("extraBoxes" + i, component, "BoxCollider");
			}
			return boxes;
		}

		#endregion
	}
}
