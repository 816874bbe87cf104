/*
 * Holds game-wide state in a lazily created singleton that survives scene loads, and drives
 * startup. Initialize sets screen behaviour and starts the user, server and sound setup. It waits
 * up to about five seconds for a connection, then either starts the Facebook flow or shows a game
 * type dialog. When Facebook authenticates, InitGame picks a server login path and loads level
 * positions. The Init methods turn server responses into dictionaries that getters such as
 * GetLevel and GetFriend read. Update runs a free coins countdown and throttled online-user stats,
 * and pausing or resuming saves that countdown and schedules or cancels a lives notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Amf;

/// <summary>
/// A MonoBehaviour so it can run coroutines, Invoke and Update; callers reach it through the static
/// Instance rather than through a scene reference.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; OnDestroy clears it only when the object being destroyed is this
    /// one.
    /// </summary>
    private static GameController instance;
    /// <summary>
    /// Set true when Instance builds the controller and false in OnDestroy, so code can check for a
    /// live controller without creating one through Instance.
    /// </summary>
    public static bool isAlive = false;
    private static bool isGameData = false;

    public float cubeDropTime = 0.03f;
    /// <summary>
    /// Divisor in dialogsMulty.
    /// </summary>
    public float dialogsResolution = 0.46f;
    public float backMapPosition = 1f;

    /// <summary>
    /// Raised by BoostersInit after the boosters dictionary is rebuilt and by OnBoostersInitedFake;
    /// exceptions from handlers are caught and logged there.
    /// </summary>
    public event EventHandler OnBoostersInited;
    
    #region SINGLETION AND CONSTANTS

    public static GameController Instance
    {
        get
        {
            // Creates the controller on first access: a new GameObject parented under
            // Common.GetControllerHolder, then Init. instance is assigned before Init runs. This
            // matters because Init calls Instance.UnSetNotifications, and with the order reversed
            // the getter would recurse.
            if(instance == null)
            {
                GameObject controllerObject = new GameObject();
                instance = controllerObject.AddComponent<GameController>();
                controllerObject.name = "GameController";
                controllerObject.transform.parent = Common.GetControllerHolder();
                isAlive = true;
                Init();
            }
            return instance;
        }
    }

    /// <summary>
    /// Calls the callback at once only when IsInited is true; otherwise it returns without calling
    /// or keeping the callback.
    /// </summary>
    public static void Get(EventHandler callback)
    {
        if (IsInited)
            callback.Invoke();
    }

    public static bool IsInited
    {
        get
        {
            return isGameData;
        }
    }

    public static void RemoveListener(EventHandler callback)
    {
    }

    #endregion

    #region SYSTEM

    public bool controllerInited = false;

    /// <summary>
    /// Whole seconds from a fixed UTC reference to app start, set by InitTime. GetTime adds time
    /// since startup to it, and OnApplicationPause requires it above 100 before refreshing lives.
    /// </summary>
    public int startSec = 0;

    [HideInInspector]
    public string releaseVersion = "17/04/15 v1";
    
    public Dictionary<string, string> gameData;

    /// <summary>
    /// Keyed by friend id string. DebugFBFriendsInit fills it, while ParseFriendsData only updates
    /// entries already present.
    /// </summary>
    public Dictionary<string, Friend> friends = null;
    /// <summary>
    /// Server friend records that ParseFriendsData copies into friends.
    /// </summary>
    public Amf3Array friendsRawData = null;

    /// <summary>
    /// Builds a font scale table and a display name table, both keyed by the same eleven two-letter
    /// codes. It then picks the locale from PlayerPrefs, falling back to en when nothing is stored.
    /// </summary>
    public static void Init()
    {
        fontsMulty = new Dictionary<string, float>();
        float basicFontMulty = 1f;
        fontsMulty.Add("en", basicFontMulty);
        fontsMulty.Add("de", basicFontMulty * 0.9f);
        fontsMulty.Add("fr", basicFontMulty * 0.8f);
        fontsMulty.Add("pt", basicFontMulty * 0.85f);
        fontsMulty.Add("it", basicFontMulty);
        fontsMulty.Add("el", basicFontMulty * 0.8f);
        fontsMulty.Add("es", basicFontMulty);
        fontsMulty.Add("tr", basicFontMulty);
        fontsMulty.Add("sv", basicFontMulty);
        fontsMulty.Add("nl", basicFontMulty);
        fontsMulty.Add("nb", basicFontMulty);
        
        languages = new Dictionary<string, string>();
        
        languages.Add("en", "English");
        languages.Add("de", "German");
        languages.Add("fr", "French");
        languages.Add("pt", "Portuguese");
        languages.Add("it", "Italian");
        languages.Add("el", "Greek");
        languages.Add("es", "Spanish");
        languages.Add("tr", "Turkish");
        languages.Add("sv", "Swedish");
        languages.Add("nl", "Dutch");
        languages.Add("nb", "Norwegian");

        // A missing key and an empty stored string are treated alike.
        if (!PlayerPrefs.HasKey("language") || string.IsNullOrEmpty(PlayerPrefs.GetString("language")))
        {
            localeLang = "en";
        }
        else
        {
            localeLang = PlayerPrefs.GetString("language");
        }

        // A stored language must be one of the eleven keys, because the indexer throws
        // KeyNotFoundException otherwise; UpdateLanguageFromFB only ever stores keys from this
        // table.
        Localization.language = languages[localeLang];

        // Clears any lives notification left from an earlier session; see UnSetNotifications.
        Instance.UnSetNotifications();

    }

    /// <summary>
    /// Text scale for the current locale, for example 0.8 for fr. It returns 1 with a warning when
    /// localeLang is unset or has no entry.
    /// </summary>
    public float fontMulty
    {
        get
        {
            if (string.IsNullOrEmpty(localeLang))
            {
                UDebug.LogWarning("localeLang is not inited yet");
                return 1f;
            }
            if (fontsMulty.ContainsKey(localeLang) == false)
            {
                UDebug.LogWarning("localeLang [" + localeLang + "] is not found in GameController.fontsMulty");
                return 1f;
            }
            return fontsMulty[localeLang];
        }
    }

    /// <summary>
    /// Two-letter code that indexes both tables; it is static, so every instance shares it.
    /// </summary>
    public static string localeLang;
    public static Dictionary<string, string> languages;
    public static Dictionary<string, float> fontsMulty;
    /// <summary>
    /// Realtime of the last UserActive call; Update compares against it for the 180-second
    /// inactivity cutoff.
    /// </summary>
    float userLastActiveTime;
    public string loadLevelName;

    public int scores = 0;

    public bool maxLevelAdded = false;

    public string sceneName;

    public bool startingLevel = false;

    public int startLevel = 0;

    public int levelFinished = 0;
    public int levelFinishedStars = 0;
    public int levelFinishedPoints = 0;
    public int levelFinishedCoins = 0;
    public int levelFinishedCoinsOriginal = 0;
    public int levelFinishedAdvansed = 0;
    
    public int levelPartsToSave = 0;
    public int levelPartsSaved = 0;
    
    public string levelFinishedStatus = string.Empty;
    public bool addMovesBoost = false;
    public bool colorBoxBoost = false;
    public bool starBombBoost = false;

    public int sound = 1;
    public int music = 1;
    /// <summary>
    /// Defaults that SoundInit replaces with the stored volumes.
    /// </summary>
    public float soundVol = 0.7f;
    public float musicVol = 1;

    public LivesManager lives;
    public CashButtonManager cashButton;
    public CoinsButtonManager coinsButton;
    public MapBackgroundInit mapBackground;
    public GameObject topPanel;
    public GiftsIconManager giftsIcon;
    public FirstLoaderManager firstLoader;
    public MusicManager currentMusic;
    public FacebookButtonManager facebookButton;
    public LevelDialog levelDialog;
    public FreeCoinsManager freeCoinsManager;

    public GameObject jewelsController;
    public GameObject gameLevelController;

    /// <summary>
    /// Open state for each trophy item from 1 to 30, filled all at once by CheckTrophiesItems.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, bool> trophiesItemsCache = new Dictionary<int, bool>();
    public int selectedBoostersCost = 0;

    
    #endregion

    #region GAME LOCATIONS & LEVELS DATA

    /// <summary>
    /// Keyed by location id from LocationsInit; InitZonesProgress sets isOpen on the entries.
    /// </summary>
    public Dictionary<int, Location> locations;
    /// <summary>
    /// Keyed by level number from LevelsInit.
    /// </summary>
    public Dictionary<int, Level> levels;
    /// <summary>
    /// Keyed by booster name, not by id.
    /// </summary>
    public Dictionary<string, Booster> boosters;

    /// <summary>
    /// Parsed from the levels text resource in InitGame.
    /// </summary>
    public JSONObject levelsPositions;

    #endregion
    
    #region IN-GAME EXTRA PACKAGES
    
    /// <summary>
    /// Each dictionary is keyed by package kind plus id, such as coins3; see PaymentPackagesInit.
    /// </summary>
    public Dictionary<string, Extra> extraCoins;
    public Dictionary<string, Extra> extraCash;
    public Dictionary<string, Extra> extraLives;

    #endregion
    
    #region DAILY BONUS
    
    public DailyBonus dailyBonus;
    
    #endregion
    
    #region SIZES AND MULTY
    
    public bool sizesInited = false;

    public int fieldSize = 8;

    /// <summary>
    /// Scale factors combined in dialogsMulty and screenWidth.
    /// </summary>
    public float multy = 1.0f;
    public float pixelSize = 1.0f;
    public float atlasPixelSize = 1.0f;

    public int screenHeight = 0;

    public bool sizeInited = false;
    
    #endregion

    #region FREE COINS

    /// <summary>
    /// Odd zone number derived in InitZoneNum.
    /// </summary>
    [HideInInspector]
    public int activeZone = 0;
    /// <summary>
    /// Seconds left until the next free coins award. Update counts it down, and it is stored in
    /// PlayerPrefs across pauses.
    /// </summary>
    [HideInInspector]
    public float currentFreeCoinsTimer = 0f;
    /// <summary>
    /// True while the user counts as active; UserActive sets it, and Update or a pause clears it.
    /// </summary>
    [HideInInspector]
    public bool isFreeCoinsTimerActive = false;

    #endregion

    #region INTERNET CONNECTION

    /// <summary>
    /// Initialize waits for this to become true before choosing a login path.
    /// </summary>
    [HideInInspector]
    public bool internetConnected = false;

    #endregion

    #region USER LAST ACTIVE TIME

    /// <summary>
    /// Marks the user active. It restarts the 180-second inactivity window checked in Update and
    /// turns the free coins timer and its counter display back on.
    /// </summary>
    public void UserActive()
    {
        userLastActiveTime = Time.realtimeSinceStartup;
        isFreeCoinsTimerActive = true;
        if (Instance.freeCoinsManager != null)
        {
            Instance.freeCoinsManager.EnableCounter();
        }
    }

    #endregion

    #region UNITY METHODS
    /// <summary>
    /// Screen width in scaled pixels when pixelSize is below 1; for example, 1080 × 0.5 gives 540.
    /// At 1 or above the raw width is returned.
    /// </summary>
    public int screenWidth
    {
        get
        {
            if (pixelSize < 1f)
            {
                return Mathf.RoundToInt(Screen.width * pixelSize);
            }
            else
            {
                return Screen.width;
            }
        }
    }


    /// <summary>
    /// Scale for dialogs, computed as multy / dialogsResolution * pixelSize; with the defaults, 1 /
    /// 0.46 * 1 gives about 2.17.
    /// </summary>
    public float dialogsMulty
    {
        get
        {
            return Instance.multy / Instance.dialogsResolution * Instance.pixelSize;
        }
    }

    /// <summary>
    /// Copies manualHeight from the first UIRoot found. FindObjectsOfTypeAll also returns inactive
    /// objects, and the loop exits after one element.
    /// </summary>
    public void GetCurrentScreenHeight()
    {
        UIRoot[] roots = Resources.FindObjectsOfTypeAll(typeof(UIRoot)) as UIRoot[];
        if (roots == null || roots.Length == 0)
            Debug.LogWarning("Could not find the UIRoot. Please add a UIRoot to your scene.");
        else
        {
            foreach (UIRoot root in roots)
            {
                screenHeight = root.manualHeight;
                break;
            }
        }
    }

    /// <summary>
    /// Starts the Initialize coroutine.
    /// </summary>
    public void InitC()
    {
        StartCoroutine(Initialize());
    }

    public IEnumerator Initialize()
    {
        // Keeps the screen on while the game runs; OnDestroy and pausing restore the system
        // setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Allows both portrait orientations and blocks landscape, with AutoRotation choosing among
        // the allowed ones.
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToLandscapeLeft = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
        
        yield return new WaitForEndOfFrame();

        // InitTime sets startSec first, so GetTime returns reference-based seconds from here on.
        InitTime();

        UserController.Instance.Initialize();
        ServerController.Instance.Initialize();
        
        SoundInit();

        ServerController.Instance.CheckInternetConnection();

        // Polls every 0.1 s. The loop leaves once totalWait passes 5, so the wait is capped at
        // roughly five seconds even if the flag never turns true.
        float totalWait = 0;
        while (internetConnected == false)
        {
            yield return new WaitForSeconds(0.1f);
            totalWait += 0.1f;
            if (totalWait > 5f)
            {
                break;
            }
        }

        // Without a connection, shows an error dialog using localization keys and ends the
        // coroutine, so no login path runs.
        if (internetConnected == false)
        {
            Debug.LogError("NO INTERNET");
            DialogsController.Instance.HideLoading();

            ConnectionProblemDialog condialog;
            condialog = DialogsController.Instance.GetDialog("ConnectionProblemDialog") as ConnectionProblemDialog;
            condialog.title = "connection_error_title";
            condialog.message = "connection_error_description";
            DialogsController.Instance.Show(condialog.gameObject, false, true);
            yield break;
        }
        
        yield return new WaitForEndOfFrame();

        // Facebook users subscribe to authentication before FacebookController starts, so InitGame
        // runs when authentication completes. Other users get the game type dialog instead.
        if (UserController.Instance.isFB)
        {
            Subscribe();
            FacebookController.Instance.Initialize();
        }
        else
        {
            DialogsController.Instance.HideLoading();
            GametypeDialog gametypedialog;
            gametypedialog = DialogsController.Instance.GetDialog("GametypeDialog") as GametypeDialog;
            if (gametypedialog != null)
            {
                DialogsController.Instance.Show(gametypedialog.gameObject, false, true);    
            }
        }
    }

    /// <summary>
    /// Sets the language from the Facebook locale only when the user has not chosen one yet. The
    /// first two characters select the code, so de_DE gives de, and an unknown code such as ru
    /// falls back to en. The result is saved, so later calls do nothing.
    /// </summary>
    public void UpdateLanguageFromFB(Dictionary<string, object> fbData)
    {
        if (!PlayerPrefs.HasKey("language") || string.IsNullOrEmpty(PlayerPrefs.GetString("language")))
        {
            // Expects a locale entry of at least two characters; a missing key or a shorter string
            // throws.
            string fbLang = fbData["locale"].ToString();
            fbLang = fbLang.Substring(0, 2);
            if (languages.ContainsKey(fbLang))
            {
                localeLang = fbLang;
            }
            else
            {
                localeLang = "en";
            }
            PlayerPrefs.SetString("language", localeLang);
            PlayerPrefs.Save();
            Localization.language = languages[localeLang];
        }
    }

    /// <summary>
    /// Follows the same rules as the dictionary overload, except that a null or empty key also
    /// falls back to en.
    /// </summary>
    public void UpdateLanguageFromFB(string fbLangKey)
    {
        if (!PlayerPrefs.HasKey("language") || string.IsNullOrEmpty(PlayerPrefs.GetString("language")))
        {
            if (!string.IsNullOrEmpty(fbLangKey))
            {
                // Substring throws for a one-character key.
                fbLangKey = fbLangKey.Substring(0, 2);
                if (languages.ContainsKey(fbLangKey))
                {
                    localeLang = fbLangKey;
                }
                else
                {
                    localeLang = "en";
                }
            }
            else
            {
                localeLang = "en";
            }
            PlayerPrefs.SetString("language", localeLang);
            PlayerPrefs.Save();
            Debug.Log("[GameController][UpdateLanguageFromFB] LANGUAGE ---------------- " + PlayerPrefs.GetString("language"));
            Localization.language = languages[localeLang];
        }
    }

    /// <summary>
    /// Kept so that OnDestroy and InitGame can remove the same handler that Subscribe added.
    /// </summary>
    EventHandler FBUserInitedCallback;

    /// <summary>
    /// Removing before adding keeps at most one InitGame handler even if Subscribe runs again.
    /// Delegates compare equal by target and method, so the fresh delegate removes the earlier one.
    /// </summary>
    public void Subscribe()
    {
        FBUserInitedCallback = new EventHandler(InitGame);
        FacebookController.Instance.OnUserAuthenticated -= FBUserInitedCallback;
        FacebookController.Instance.OnUserAuthenticated += FBUserInitedCallback;
    }

    /// <summary>
    /// Resets the loading capsule and returns to StartScene when another scene is loaded. It then
    /// starts one server login path and loads level positions.
    /// </summary>
    public void InitGame()
    {
        if (Instance.firstLoader != null && Instance.firstLoader.loadingCapsule != null)
        {
            Instance.firstLoader.loadingCapsule.InitPosition();
            Instance.firstLoader.loadingCapsule.currentScore = 10;
        }

        if (Application.loadedLevel != 0)
            Application.LoadLevel("StartScene");
        if (UserController.Instance.isFB)
        {
            // Unsubscribes so that a later authentication does not rerun the login.
            FacebookController.Instance.OnUserAuthenticated -= FBUserInitedCallback;
            
            // The password is an MD5 of the Facebook id joined with gameSecret. It is set before
            // the server calls that follow.
            UserController.Instance.fbPASS = Common.Md5Sum(UserController.Instance.fbID + ServerController.Instance.gameSecret);
            // When a mobile id is present, the mobile account is merged into the Facebook user;
            // otherwise a Facebook user is initialised.
            if (!string.IsNullOrEmpty(UserController.Instance.mobileID))
            {
                ServerController.Instance.MergeMobileToFBUser();
            }
            else
            {
                ServerController.Instance.InitFBUser();
            }
        }
        else
        {
            ServerController.Instance.InitMobileUser();
        }

        // Needs a TextAsset named levels in a Resources folder; if it is missing, levelsTextAsset
        // is null and the next line throws.
        TextAsset levelsTextAsset = Resources.Load("levels") as TextAsset;
        levelsPositions = new JSONObject(levelsTextAsset.text);
    }

    /// <summary>
    /// Current time in seconds from the InitTime reference: startSec plus the rounded realtime
    /// since startup.
    /// </summary>
    public int GetTime()
    {
        return Mathf.RoundToInt(Time.realtimeSinceStartup) + startSec;
    }

    /// <summary>
    /// Returns null rather than throwing when locations is unset or lacks the id.
    /// </summary>
    public Location GetLocation(int id)
    {
        if (locations != null && locations.ContainsKey(id))
        {
            return locations[id];
        }
        return null;
    }

    /// <summary>
    /// Picks the zone from currentLevel when it is positive, otherwise from maxLevel, at ten levels
    /// per zone. Even zones are then lowered to the odd zone below. For example, maxLevel 25 gives
    /// ceil(2.5) = 3, which is kept, and currentLevel 14 gives 2, which is lowered to 1. A result
    /// of 0 becomes -1.
    /// </summary>
    public void InitZoneNum()
    {
        GameController.Instance.activeZone = Mathf.RoundToInt(Mathf.Ceil(UserController.Instance.maxLevel/10f));
        if (UserController.Instance.currentLevel > 0)
        {
            GameController.Instance.activeZone = Mathf.RoundToInt(Mathf.Ceil(UserController.Instance.currentLevel / 10f));
        }
        if (GameController.Instance.activeZone % 2 == 0)
        {
            GameController.Instance.activeZone--;
        }
    }

    /// <summary>
    /// Returns null for an unknown id; levels must already be set by LevelsInit.
    /// </summary>
    public Level GetLevel(int id)
    {
        if (levels.ContainsKey(id))
        {
            return levels[id];
        }
        return null;
    }

    /// <summary>
    /// Tears down objects tied to the scene being left, then loads the target after a delay with
    /// the loader shown.
    /// </summary>
    public void LoadLevel(string name, float time = 0.1f)
    {
        loadLevelName = name;
        
        loadLevelName = name;

        if (name == "MapScene")
        {
            // Going to the map destroys the jewels and level controllers immediately.
            if (jewelsController != null)
                DestroyImmediate(jewelsController);
            if (gameLevelController != null)
                DestroyImmediate(gameLevelController);
        }

        if (name == "LevelScene")
        {
            // The map background is cleaned and destroyed only when leaving the map for a level.
            if (Application.loadedLevelName == "MapScene")
            {
                if (mapBackground != null)
                {
                    mapBackground.Clean();
                    DestroyImmediate(mapBackground.gameObject);
                }
            }
        }

        StartCoroutine(LoadLevelTime(name, time));
    }

    /// <summary>
    /// Shows the loader with no text, waits time seconds, then loads the scene by name with
    /// Application.LoadLevel.
    /// </summary>
    private IEnumerator LoadLevelTime(string name, float time)
    {
        UDebug.LogWarning("name = " + name);
        DialogsController.Instance.ShowLoader(string.Empty);
        UDebug.LogWarning("wait for" + time + "seconds");
        yield return new WaitForSeconds(time);
        Application.LoadLevel(name);
    }



    /// <summary>
    /// Looks up the icon for a level on the current map. mapBackground must be set, and an unknown
    /// id logs a warning and returns null.
    /// </summary>
    public LevelIconManager GetLevelIcon(int id)
    {
        if (mapBackground.iconsManagers.ContainsKey(id))
        {
            return mapBackground.iconsManagers[id];
        }
        else
        {
            UDebug.LogWarning("cannot get level icon manager by id [" + id + "]");
            return null;
        }
    }

    #endregion

    #region FILLING WITH DATA

    /// <summary>
    /// Attaches six friends to level 1. It needs DebugFBFriendsInit to have filled friends, because
    /// each key lookup throws when the key is missing.
    /// </summary>
    public void InitDebugFriends()
    {
        levels[1].friendsOnLevel = new List<Friend>();
        levels[1].friendsOnLevel.Add(friends["100004012404759"]);
        levels[1].friendsOnLevel.Add(friends["100004607292907"]);
        levels[1].friendsOnLevel.Add(friends["100000331709005"]);
        levels[1].friendsOnLevel.Add(friends["1455287015"]);
        levels[1].friendsOnLevel.Add(friends["1054043799"]);
        levels[1].friendsOnLevel.Add(friends["461509230561321"]);
    }

    /// <summary>
    /// Replaces friends with a fixed set. The second and third groups reuse the first group's
    /// Friend ids under keys with 1 or 2 appended, so for those entries the dictionary key and the
    /// Friend id differ.
    /// </summary>
    public void DebugFBFriendsInit()
    {
        friends = new Dictionary<string, Friend>();
        friends.Add("100000331709005", new Friend("100000331709005", "Peter Holm"));
        friends.Add("1455287015", new Friend("1455287015", "Anna Berg"));
        friends.Add("100004012404759", new Friend("100004012404759", "Tom"));
        friends.Add("1054043799", new Friend("1054043799", "Webuser"));
        friends.Add("100004237872109", new Friend("100004237872109", "Валерий Ладыской"));
        friends.Add("100000483218407", new Friend("100000483218407", "Ivan Stone"));
        friends.Add("100004607292907", new Friend("100004607292907", "Oleg Field"));
        friends.Add("461509230561321", new Friend("461509230561321", "Ден Заболотный"));

        friends.Add("1000003317090051", new Friend("100000331709005", "Peter Holm"));
        friends.Add("14552870151", new Friend("1455287015", "Anna Berg"));
        friends.Add("1000040124047591", new Friend("100004012404759", "Tom"));
        friends.Add("10540437991", new Friend("1054043799", "Webuser"));
        friends.Add("1000042378721091", new Friend("100004237872109", "Валерий Ладыской"));
        friends.Add("1000004832184071", new Friend("100000483218407", "Ivan Stone"));
        friends.Add("1000046072929071", new Friend("100004607292907", "Oleg Field"));
        friends.Add("4615092305613211", new Friend("461509230561321", "Ден Заболотный"));

        friends.Add("1000003317090052", new Friend("100000331709005", "Peter Holm"));
        friends.Add("14552870152", new Friend("1455287015", "Anna Berg"));
        friends.Add("1000040124047592", new Friend("100004012404759", "Tom"));
        friends.Add("10540437992", new Friend("1054043799", "Webuser"));
        friends.Add("1000042378721092", new Friend("100004237872109", "Валерий Ладыской"));
        friends.Add("1000004832184072", new Friend("100000483218407", "Ivan Stone"));
        friends.Add("1000046072929072", new Friend("100004607292907", "Oleg Field"));
        friends.Add("4615092305613212", new Friend("461509230561321", "Ден Заболотный"));

        friends.Add("1", new Friend("1", "Friend 1"));
        friends.Add("2", new Friend("2", "Friend 2"));
        friends.Add("3", new Friend("3", "Friend 3"));
        friends.Add("4", new Friend("4", "Friend 4"));
        friends.Add("5", new Friend("5", "Friend 5"));

        friends.Add("165439226860659", new Friend("165439226860659", "Lena Berg"));
        friends.Add("172709019417670", new Friend("172709019417670", "Vera Lind"));

        // Only the first six keys and keys 1 to 4 are marked installed. The six also get an
        // avatar, maxLevel 3 and a level 1 score.
        friends["100000331709005"].installed = true;
        friends["1455287015"].installed = true;
        friends["100004012404759"].installed = true;
        friends["1054043799"].installed = true;
        friends["100004607292907"].installed = true;
        friends["461509230561321"].installed = true;

        friends["1"].installed = true;
        friends["2"].installed = true;
        friends["3"].installed = true;
        friends["4"].installed = true;

        friends["100000331709005"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";
        friends["1455287015"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";
        friends["100004012404759"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";
        friends["1054043799"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";
        friends["100004607292907"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";
        friends["461509230561321"].avatarUrl = "https://avatars.example/p50x50/avatar.jpg";

        friends["100000331709005"].maxLevel = 3;
        friends["1455287015"].maxLevel = 3;
        friends["100004012404759"].maxLevel = 3;
        friends["1054043799"].maxLevel = 3;
        friends["100004607292907"].maxLevel = 3;
        friends["461509230561321"].maxLevel = 3;

        friends["100000331709005"].score = new Dictionary<int, int>();
        friends["100000331709005"].score[1] = 100;
        friends["1455287015"].score = new Dictionary<int, int>();
        friends["1455287015"].score[1] = 100;
        friends["100004012404759"].score = new Dictionary<int, int>();
        friends["100004012404759"].score[1] = 100;
        friends["1054043799"].score = new Dictionary<int, int>();
        friends["1054043799"].score[1] = 100;
        friends["100004607292907"].score = new Dictionary<int, int>();
        friends["100004607292907"].score[1] = 200;
        friends["461509230561321"].score = new Dictionary<int, int>();
        friends["461509230561321"].score[1] = 200;
    }

    /// <summary>
    /// Builds locations from server area records using only the id field. Every location gets the
    /// same name, and a repeated id makes Add throw.
    /// </summary>
    public void LocationsInit(Amf3Array areas)
    {
        locations = new Dictionary<int, Location>();
        foreach (Amf3Object ar in areas.DenseArray)
        {
            Location l = new Location();
            l.id = (int)ar["id"];
            l.name = "Loc Name";
            locations.Add(l.id, l);
        }
    }

    /// <summary>
    /// Opens the listed location ids and every id below the last one listed. For example, "1,3"
    /// opens 1 and 3, then 1 and 2, leaving 1, 2 and 3 open. An empty string is treated as "1".
    /// </summary>
    public void InitZonesProgress(string maps)
    {
        if (string.IsNullOrEmpty(maps))
        {
            maps = "1";
        }
        Debug.Log("this.locations = " + locations.Count);
        string[] maparray = maps.Split(',');
        int maxID = 0;
        for (int i = 0; i < maparray.Length; i++)
        {
            // maxID ends as the last entry, not the largest. Every listed id and every lower id
            // must exist in locations, or the indexer throws.
            maxID = int.Parse(maparray[i]);
            locations[maxID].isOpen = true;
        }

        if (maxID > 1)
        {
            for (int k = 1; k < maxID; k++)
            {
                locations[k].isOpen = true;
            }
        }
    }

    /// <summary>
    /// A miss rebuilds the whole cache for ids 1 to 30, so later calls return cached values even if
    /// maxLevel changes. An id outside 1 to 30 still misses after the rebuild and throws.
    /// </summary>
    public bool IsTrophiesItemOpen(int id)
    {
        if (trophiesItemsCache.ContainsKey(id) == false)
        {
            CheckTrophiesItems();
        }
        return trophiesItemsCache[id];
    }

    /// <summary>
    /// Recomputes all 30 items. Items 1 to 6 and 25 to 27 open past maxLevel thresholds, 7 to 24
    /// stay closed, and 28 to 30 open by how many earlier items opened. For example, maxLevel 81
    /// opens 1 to 6 and 25 to 27, nine items. Item 28 then opens because nine is above 7, raising
    /// the count to ten, which is short of 29's threshold.
    /// </summary>
    private void CheckTrophiesItems()
    {
        int openedItems = 0;
        // Replacing the dictionary drops stale entries before refilling.
        trophiesItemsCache = new Dictionary<int, bool>();
        for (int i = 1; i <= 30; i++)
        {
            switch (i)
            {
                case 1:
                    if (UserController.Instance.maxLevel > 3)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 2:
                    if (UserController.Instance.maxLevel > 6)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 3:
                    if (UserController.Instance.maxLevel > 12)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 4:
                    if (UserController.Instance.maxLevel > 24)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 5:
                    if (UserController.Instance.maxLevel > 48)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 6:
                    if (UserController.Instance.maxLevel > 60)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 7:
                    trophiesItemsCache[i] = false;
                    break;
                case 8:
                    trophiesItemsCache[i] = false;
                    break;
                case 9:
                    trophiesItemsCache[i] = false;
                    break;
                case 10:
                    trophiesItemsCache[i] = false;
                    break;
                case 11:
                    trophiesItemsCache[i] = false;
                    break;
                case 12:
                    trophiesItemsCache[i] = false;
                    break;
                case 13:
                    trophiesItemsCache[i] = false;
                    break;
                case 14:
                    trophiesItemsCache[i] = false;
                    break;
                case 15:
                    trophiesItemsCache[i] = false;
                    break;
                case 16:
                    trophiesItemsCache[i] = false;
                    break;
                case 17:
                    trophiesItemsCache[i] = false;
                    break;
                case 18:
                    trophiesItemsCache[i] = false;
                    break;
                case 19:
                    trophiesItemsCache[i] = false;
                    break;
                case 20:
                    trophiesItemsCache[i] = false;
                    break;
                case 21:
                    trophiesItemsCache[i] = false;
                    break;
                case 22:
                    trophiesItemsCache[i] = false;
                    break;
                case 23:
                    trophiesItemsCache[i] = false;
                    break;
                case 24:
                    trophiesItemsCache[i] = false;
                    break;
                case 25:
                    if (UserController.Instance.maxLevel > 20)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 26:
                    if (UserController.Instance.maxLevel > 40)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 27:
                    if (UserController.Instance.maxLevel > 80)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                // Items 28 to 30 depend on openedItems, so they must be evaluated after the
                // others, which the ascending loop ensures.
                case 28:
                    if (openedItems > 7)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 29:
                    if (openedItems > 18)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
                case 30:
                    if (openedItems >= 29)
                    {
                        trophiesItemsCache[i] = true;
                        openedItems++;
                    }
                    else
                    {
                        trophiesItemsCache[i] = false;
                    }
                    break;
            }

        }
    }

    /// <summary>
    /// Builds levels from server records keyed by level number; the parameter shadows the field,
    /// hence this.levels. Every level starts open, and a repeated number makes Add throw.
    /// </summary>
    public void LevelsInit(Amf3Array levels)
    {
        this.levels = new Dictionary<int, Level>();
        Debug.Log("[GameController] [LevelsInit] levels=" + levels.DenseArray.Count);

        foreach (Amf3Object le in levels.DenseArray)
        {
            Level l = new Level();
            l.id = (int)le["number"];
            l.locationId = (int)le["area"];
            l.name = (le["title"].ToString());
            l.description = (le["description"].ToString());
            l.isOpen = true;
            l.gemsNo = (int)le["gemsNo"];
            l.moves = (int)le["moves"];
            l.stars = l.ParseStarsSettings((Amf3Array)le["stars"]);
            // maxScore is the third star threshold, so ParseStarsSettings must return at least
            // three values.
            l.maxScore = l.stars[2];
            l.key = le["key"].ToString();
            l.layout = le["layout"].ToString();
            // layout2 is optional and sets layoutTutor only when present.
            if (le["layout2"] != null)
            {
                l.layoutTutor = le["layout2"].ToString();
            }
            this.levels.Add(l.id, l);
        }
    }

    /// <summary>
    /// Rebuilds boosters keyed by name, then raises OnBoostersInited. A throwing handler is logged
    /// and stops the handlers after it in the invocation list.
    /// </summary>
    public void BoostersInit(Amf3Array boostersList)
    {
        boosters = new Dictionary<string, Booster>();
        foreach (Amf3Object boosterObject in boostersList.DenseArray)
        {
            Booster b = new Booster();
            b.id = (int)boosterObject["id"];
            b.name = (string)boosterObject["name"];
            b.coinsPrice = (int)boosterObject["coinsPrice"];
            b.cashPrice = (int)boosterObject["cashPrice"];
            b.level = (int)boosterObject["level"];
            b.canBeGift = (bool)boosterObject["canBeGift"];
            // quantity is parsed through its string form instead of being cast like the other
            // fields.
            b.userCount = int.Parse(boosterObject["quantity"].ToString());
            boosters.Add(b.name, b);
        }
        if (OnBoostersInited != null)
        {
            try
            {
                OnBoostersInited.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogWarning("BoostersInit Exception: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Raises OnBoostersInited without rebuilding boosters, with the same exception handling.
    /// </summary>
    public void OnBoostersInitedFake()
    {
        if (OnBoostersInited != null)
        {
            try
            {
                OnBoostersInited.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogWarning("BoostersInit Exception: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Copies maxLevel, overallScore and highScores from friendsRawData into friends. Records for
    /// ids not already in friends are skipped, and friends must be non-null.
    /// </summary>
    public void ParseFriendsData()
    {
        if (friendsRawData == null)
        {
            Debug.LogError("[GameController] [ParseFriendsData] Error. [friendsRawData] is NULL");
            return;
        }
        foreach (Amf3Object userObject in friendsRawData.DenseArray)
        {
            string userId = userObject["userId"].ToString();
            if (Instance.friends.ContainsKey(userId))
            {
                Instance.friends[userId].maxLevel = int.Parse(userObject["maxLevel"].ToString());
                Instance.friends[userId].overallScore = int.Parse(userObject["overallScore"].ToString());
                Instance.friends[userId].highScores = userObject["highScores"].ToString();
            }
        }
    }

    /// <summary>
    /// Sorts purchase packages into three dictionaries by id: below 7 is coins, 7 to 10 is cash,
    /// and 11 and up is lives, except that 15 is coins and 16 is cash. IdForStore and the key are
    /// the kind plus the id, so id 8 gives cash8.
    /// </summary>
    public void PaymentPackagesInit(JSONObject packagesList)
    {
        extraCoins = new Dictionary<string, Extra>();
        extraCash = new Dictionary<string, Extra>();
        extraLives = new Dictionary<string, Extra>();
        
        foreach(JSONObject extraData in packagesList.list)
        {
            Extra extra = new Extra();
            extra.id = int.Parse(extraData["id"].str);
            
            string name = string.Empty;
            if (extra.id < 7)
            {
                name = "coins";
            }
            else if (extra.id < 11)
            {
                name = "cash";
            }
            else
            {
                name = "lives";
            }
            // These overrides run after the range checks, so they win for 15 and 16.
            if (extra.id == 15)
            {
                name = "coins";
            }
            if (extra.id == 16)
            {
                name = "cash";
            }
            
            extra.name = name;
            extra.IdForStore = name + extra.id.ToString();
            extra.title = extraData["title"].str;
            extra.description = extraData["description"].str;
            extra.value = int.Parse(extraData["currency"].str);
            extra.price = float.Parse(extraData["usd"].str);

            if (extra.name == "coins")
            {
                extraCoins.Add(extra.name + extra.id.ToString(), extra);
            }
            if (extra.name == "cash")
            {
                extraCash.Add(extra.name + extra.id.ToString(), extra);
            }
            if (extra.name == "lives")
            {
                // Lives prices of 50 become 100 and prices of 150 become 200 before the package is
                // added.
                if (extra.price == 50f)
                {
                    extra.price = 100f;
                }
                if (extra.price == 150f)
                {
                    extra.price = 200f;
                }
                extraLives.Add(extra.name + extra.id.ToString(), extra);
            }
            // The change from 99 to 100 runs after the Add calls, for every kind.
            if (extra.price == 99f)
            {
                extra.price = 100f;
            }
        }
    }

    /// <summary>
    /// Starts from a new DailyBonus, so fields that are missing or non-numeric in data keep its
    /// defaults. isBonus is true only for the number 1, and consecutive is capped at 4, so 6
    /// becomes 4.
    /// </summary>
    public void DailyBonusInit(JSONObject data)
    {
        dailyBonus = new DailyBonus();

        if (data.HasField("isBonus") && data["isBonus"].type == JSONObject.Type.NUMBER)
        {
            if (data["isBonus"].n == 1)
            {
                dailyBonus.isBonus = true;
            }
            else
            {
                dailyBonus.isBonus = false;
            }
        }
        if (data.HasField("consecutive") && data["consecutive"].type == JSONObject.Type.NUMBER)
        {
            dailyBonus.consecutive = (int)data["consecutive"].n;
            if (dailyBonus.consecutive > 4)
            {
                dailyBonus.consecutive = 4;
            }
        }
    }
    #endregion

    #region OTHER METHODS

    /// <summary>
    /// After an advancing finish, returns the first friend whose maxLevel is exactly one below the
    /// user's, such as a friend at 4 when the user reaches 5. Dictionary order decides among
    /// several matches. Returns null when nothing advanced, friends is null or no friend matches.
    /// </summary>
    public FriendScore PassedFriend()
    {
        if (Instance.levelFinishedAdvansed == 0)
        {
            return null;
        }

        FriendScore friend = null;
        if (friends != null)
        {
            foreach(KeyValuePair<string, Friend> item in friends)
            {
                UDebug.Log("check friend " + item.Key + " with max level " + item.Value.maxLevel);
                if (item.Value.maxLevel+1 == UserController.Instance.maxLevel)
                {
                    UDebug.Log("friend " + item.Key + " is found with max level " + item.Value.maxLevel);
                    friend = new FriendScore();
                    friend.friend = item.Value;
                    friend.score = 0;
                    return friend;
                }
            }
        }
        return friend;
    }

    /// <summary>
    /// Queues a dialog that compares the user, built as a Friend flagged me, with the given friend,
    /// for the level one below maxLevel.
    /// </summary>
    public void ShowPassLevelDialog(FriendScore fr)
    {
        FriendScore me = new FriendScore();
        Friend meFriend = new Friend(UserController.Instance.fbID, UserController.Instance.fbNAME);
        meFriend.me = true;
        me.friend = meFriend;
        me.score = 0;

        PassFriendDialog dlg;
        dlg = DialogsController.Instance.GetDialog("PassFriendDialog") as PassFriendDialog;

        dlg.levelNum = UserController.Instance.maxLevel - 1;
        dlg.friend1 = me;
        dlg.friend2 = fr;
        DialogsController.Instance.AddToQueue(dlg.gameObject);
    }

    /// <summary>
    /// Queues the unlocked item dialog with the given type and value strings.
    /// </summary>
    public void ShowUnlockPanel(string type, string value)
    {
        UnlockedItemDialog dlg;
        dlg = DialogsController.Instance.GetDialog("UnlockedItemDialog") as UnlockedItemDialog;
        dlg.type = type;
        dlg.value = value;
        DialogsController.Instance.AddToQueue(dlg.gameObject);
    }

    /// <summary>
    /// Defers ShowTutorLevel2DO by one second through Invoke, so this MonoBehaviour must be active.
    /// </summary>
    public void ShowTutorLevel2()
    {
        Invoke("ShowTutorLevel2DO", 1f);
    }

    /// <summary>
    /// Starts the map tutorial only when no dialog is open. Otherwise it schedules itself again,
    /// checking once per second until the dialogs close.
    /// </summary>
    private void ShowTutorLevel2DO()
    {
        UDebug.LogWarning("DialogsController.Instance.OpenedDialogs = " + DialogsController.Instance.OpenedDialogs);
        if (DialogsController.Instance.OpenedDialogs == 0)
        {
            DialogsController.Instance.dialogs.prelevelTutorial.StartTutorial2map();
        }
        else
        {
            Instance.ShowTutorLevel2();
        }
    }

    /// <summary>
    /// Returns null and logs an error when friends is null or lacks the id.
    /// </summary>
    public Friend GetFriend(string id)
    {
        if (friends != null && friends.ContainsKey(id))
        {
            return friends[id];
        }
        Debug.LogError("[GameController] [GetFriend] Error. Friend not found in 'this.gameFriends' by id [" + id + "]");
        return null;
    }

    /// <summary>
    /// Below the level threshold on the map, only the popup is shown and no coins are sent here.
    /// Otherwise the add animation is shown when on the map, and the configured amount is logged
    /// and sent to the server.
    /// </summary>
    public void AddFreeCoins()
    {
        if (Instance.freeCoinsManager != null && UserController.Instance.maxLevel < Config.free_coins_levels_panel && Instance.sceneName == "map")
        {
            Instance.freeCoinsManager.ShowPopup();
        }
        else
        {
            if (Instance.freeCoinsManager != null && Instance.sceneName == "map")
            {
                Instance.freeCoinsManager.ShowAddCoins();
            }
            StatsController.Instance.log_free_coins(Config.free_coins_amount);
            ServerController.Instance.AddCoins(Config.free_coins_amount);
        }
    }
    
    #endregion

    /// <summary>
    /// Sets startSec to the whole seconds from a fixed reference moment to now, in UTC.
    /// </summary>
    private void InitTime()
    {
        DateTime start = new DateTime(2012, 1, 1, 0, 0, 0);
        DateTime end = System.DateTime.UtcNow;
        TimeSpan dif = end.ToUniversalTime() - start;

        
        startSec = (int)dif.TotalSeconds;
    }



    /// <summary>
    /// Writes default volumes on first run, 0.7 for sound and 1 for music, then loads both into the
    /// instance.
    /// </summary>
    private void SoundInit()
    {
        if (!PlayerPrefs.HasKey("soundVol"))
        {
            PlayerPrefs.SetFloat("soundVol", 0.7f);
        }
        Instance.soundVol = PlayerPrefs.GetFloat("soundVol");

        if (!PlayerPrefs.HasKey("musicVol"))
        {
            PlayerPrefs.SetFloat("musicVol", 1f);
        }
        PlayerPrefs.Save();
        Instance.musicVol = PlayerPrefs.GetFloat("musicVol");
    }

    /// <summary>
    /// Keeps the controller across scene loads, so its state and coroutines survive the scene
    /// changes started by LoadLevel and InitGame.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        

        // The countdown runs only while the user is active, the timer is positive and a map or
        // level scene is loaded. Reaching zero awards coins and restarts the timer from
        // Config.free_coins_timer. A timer of 0 stays idle until something sets it positive.
        if (isFreeCoinsTimerActive && Instance.currentFreeCoinsTimer > 0f)
        {
            if (Application.loadedLevelName == "MapScene" || Application.loadedLevelName == "LevelScene")
            {
                Instance.currentFreeCoinsTimer -= Time.deltaTime;
                if (Instance.currentFreeCoinsTimer <= 0f)
                {
                    Instance.AddFreeCoins();
                    Instance.currentFreeCoinsTimer = Config.free_coins_timer;
                }
            }
        }

        // After 180 seconds without UserActive, the timer stops and the counter display is turned
        // off.
        if (Time.realtimeSinceStartup - userLastActiveTime > 180f && isFreeCoinsTimerActive)
        {
            isFreeCoinsTimerActive = false;
            if (Instance.freeCoinsManager != null)
            {
                Instance.freeCoinsManager.DisableCounter();
            }
        }



        // While the user is active, online-user stats are sent at most once per
        // log_online_users_send_delta seconds. The first send after start or resume passes true.
        if (StatsController.Instance.inited)
        {
            if (isFreeCoinsTimerActive)
            {
                if (StatsController.Instance.log_online_users_last_time <= Time.realtimeSinceStartup - StatsController.Instance.log_online_users_send_delta)
                {
                    StatsController.Instance.log_online_users_last_time = Time.realtimeSinceStartup;

                        if (!StatsController.Instance.log_online_users_initial_sent)
                        {
                            StatsController.Instance.log_online_users_initial_sent = true;
                            StatsController.Instance.log_online_users(true);
                        }
                        else
                        {
                            StatsController.Instance.log_online_users(false);
                        }
                }
            }
        }



    }

    /// <summary>
    /// Clears the log callback and removes the authentication handler. It clears the static
    /// instance only if it points here, so a later Instance access builds a new controller, and it
    /// restores the system sleep setting.
    /// </summary>
    void OnDestroy()
    {
        Application.RegisterLogCallback(null);
        if (UserController.Instance.isFB)
        {
            if (FBUserInitedCallback != null)
            {
                FacebookController.Instance.OnUserAuthenticated -= FBUserInitedCallback;
                FBUserInitedCallback = null;
            }
        }
        
        if (instance == this)
        {
            instance = null;
        }
        isAlive = false;

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Pausing schedules the lives notification, stops the free coins timer and saves its remaining
    /// seconds rounded to an int. Resuming undoes this and refreshes lives and app status.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause | pauseStatus = " + pauseStatus);
        if (pauseStatus == true)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            SetNotifications();

            Instance.isFreeCoinsTimerActive = false;
            if (Instance.freeCoinsManager != null)
            {
                Instance.freeCoinsManager.DisableCounter();
            }
            PlayerPrefs.SetInt("freeCoinsTimer", Mathf.RoundToInt(Instance.currentFreeCoinsTimer));
            PlayerPrefs.Save();
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Reset so that the next online-users send is logged as initial.
            StatsController.Instance.log_online_users_initial_sent = false;
            StartCoroutine(FacebookController.Instance.CheckAppStatus());
            // Lives are refreshed only after InitTime has run, a server URL is known and the map
            // is showing.
            if (startSec > 100 && !string.IsNullOrEmpty(ServerController.Instance.serverAMFURL) && Instance.sceneName == "map")
            {
                ServerController.Instance.RefreshLives();
            }

            if (PlayerPrefs.HasKey("freeCoinsTimer"))
            {
                // Restores the saved countdown, which was rounded to whole seconds when it was
                // stored.
                Instance.currentFreeCoinsTimer = PlayerPrefs.GetInt("freeCoinsTimer");
            }

            Instance.UserActive();
            UnSetNotifications();
        }
    }

    /// <summary>
    /// Cancels all notifications and the one with id 100 that SetNotifications schedules. It then
    /// resets the SetNotifications flag to 0 so that a later pause can schedule again.
    /// </summary>
    public void UnSetNotifications()
    {
        Prime31.EtceteraAndroid.checkForNotifications();
        Prime31.EtceteraAndroid.cancelAllNotifications();
        Prime31.EtceteraAndroid.cancelNotification(100);
        PlayerPrefs.SetInt("SetNotifications", 0);
        PlayerPrefs.Save();
        Debug.Log("ALL notifications are canceled");
    }

    /// <summary>
    /// Schedules one reminder for when lives are full again. It skips when lives are already full,
    /// unlimited time remains, or the flag shows a reminder is already pending.
    /// </summary>
    private void SetNotifications()
    {
        Debug.Log("UserController.Instance.lives = " + UserController.Instance.lives + " | UserController.Instance.maxLives = " + UserController.Instance.maxLives);
        if (UserController.Instance.lives >= UserController.Instance.maxLives)
        {
            Debug.Log("UserController.Instance.lives >= UserController.Instance.maxLives");
            return;
        }
        if (UserController.Instance.unlimTimeLeft > 0)
        {
            Debug.Log("UserController.Instance.unlimTimeLeft > 0");
            return;
        }
        if (PlayerPrefs.HasKey("SetNotifications") && PlayerPrefs.GetInt("SetNotifications") == 1)
        {
            Debug.Log("SetNotifications key = 1");
            return;
        }
        // The flag is written before scheduling, so only one notification is set until
        // UnSetNotifications clears the flag.
        PlayerPrefs.SetInt("SetNotifications", 1);
        PlayerPrefs.Save();


        // Seconds until lives are full: the time left on the current life plus one refill interval
        // for each other missing life. For example, 2 of 5 lives with 300 s left and 1800 s per
        // life gives 300 + 2 × 1800 = 3900.
        int seconds_to_full = Mathf.RoundToInt(UserController.Instance.lifeTimeLeft);
        if (UserController.Instance.lives + 1 < UserController.Instance.maxLives)
        {
            seconds_to_full += Mathf.RoundToInt((UserController.Instance.maxLives - UserController.Instance.lives - 1) * UserController.Instance.lifeTimeDelta);
        }
        Debug.Log("seconds_to_full = " + seconds_to_full);

        int minutes = Mathf.RoundToInt(seconds_to_full / 60) + 1;

        string notification_title = Config.notification_title;
        string notification_description = Config.notification_description;

        // Fires ten seconds after the computed time, with id 100 matching the cancel in
        // UnSetNotifications.
        int notificationId = Prime31.EtceteraAndroid.scheduleNotification(seconds_to_full + 10, notification_title, notification_description, notification_description, string.Empty, 100);
        Debug.Log("notificationId = " + notificationId + " | seconds_to_full = " + seconds_to_full);
    }
}
