/*
 * Holds the player's identity, level progress, coin and cash balances and life timers, and fills
 * them from server replies in AMF form. The single instance is created on first access to
 * Instance, as a new GameObject under the controller holder. Initialize must run before the
 * identity fields are read, or they keep their defaults. The identity setters write through to
 * PlayerPrefs at once, while progress, money and lives are held only in memory. Coin and cash
 * changes are pushed to GameController's counter buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amf;

/// <summary>
/// The player: identity (kept in PlayerPrefs between runs), progress, coins, cash and lives as the
/// server reports them.
/// </summary>
public class UserController : MonoBehaviour
{
	private static UserController instance;

	public static UserController Instance
	{
		get
		{
			// Unity's overloaded == also treats a destroyed component as null, so a new holder
			// object is made after destruction.
			if (instance == null)
			{
				GameObject newGO = new GameObject();
				instance = newGO.AddComponent<UserController>();
				newGO.name = "UserController";
				newGO.transform.parent = Common.GetControllerHolder();
			}
			return instance;
		}
	}

	#region Identity

	public bool isFB = false;
	public string fbToken = string.Empty;
	public string fbPASS = string.Empty;
	public string mobilePASS = string.Empty;
	public string deviceID = string.Empty;

	private string _fbID = string.Empty;
	private string _fbNAME = "Guest";
	private string _mobileID = string.Empty;

	public string fbID
	{
		get { return _fbID; }
		// Each setter stores the value in PlayerPrefs and saves at once, under the same key that
		// Initialize reads back.
		set { _fbID = value; Save("fbID", value); }
	}

	public string fbNAME
	{
		get { return _fbNAME; }
		set { _fbNAME = value; Save("fbNAME", value); }
	}

	public string mobileID
	{
		get { return _mobileID; }
		set { _mobileID = value; Save("mobileID", value); }
	}

	public void Initialize()
	{
		// A missing key gives the defaults: false, empty IDs and the name Guest. The backing
		// fields are assigned directly, so loading writes nothing back.
		isFB = PlayerPrefs.HasKey("isFB") && PlayerPrefs.GetInt("isFB") == 1;
		_fbID = PlayerPrefs.HasKey("fbID") ? PlayerPrefs.GetString("fbID") : string.Empty;
		_fbNAME = PlayerPrefs.HasKey("fbNAME") ? PlayerPrefs.GetString("fbNAME") : "Guest";
		_mobileID = PlayerPrefs.HasKey("mobileID") ? PlayerPrefs.GetString("mobileID") : string.Empty;
		deviceID = SystemInfo.deviceUniqueIdentifier;
	}

	private static void Save(string key, string value)
	{
		// A null value is stored as an empty string.
		PlayerPrefs.SetString(key, value ?? string.Empty);
		PlayerPrefs.Save();
	}

	#endregion

	#region Progress

	public int maxLevel = 0;
	public int currentLevel = 0;
	public int finishedLevel = 0;
	public int attemptsPerSession = 0;

	private int coins = 0;
	private int cash = 0;

	public int Coins
	{
		get { return coins; }
		set
		{
			coins = value;
			// The setter works before the UI exists; the counter is only updated when the button
			// is present.
			if (GameController.Instance.coinsButton != null)
			{
				GameController.Instance.coinsButton.Counter = value;
			}
		}
	}

	public int Cash
	{
		get { return cash; }
		set
		{
			cash = value;
			if (GameController.Instance.cashButton != null)
			{
				GameController.Instance.cashButton.Counter = value;
			}
		}
	}

	public void FillData(Amf3Object userData)
	{
		if (userData == null)
		{
			return;
		}
		// A null entry keeps the current value, because ToInt returns its fallback.
		maxLevel = ToInt(userData["maxLevel"], maxLevel);
		UpdateExtra(userData);
		if (userData["highScores"] != null)
		{
			FillScores(userData["highScores"].ToString());
		}
		// Zone progress is applied only once GameController has its locations; otherwise the maps
		// entry is ignored.
		if (userData["maps"] != null && GameController.Instance.locations != null)
		{
			GameController.Instance.InitZonesProgress(userData["maps"].ToString());
		}
	}

	public void UpdateExtra(Amf3Object userData)
	{
		if (userData == null)
		{
			return;
		}
		Coins = ToInt(userData["coins"], coins);
		Cash = ToInt(userData["cash"], cash);
	}

	public void UpdateAreas(Amf3Array areas)
	{
		if (areas == null || GameController.Instance.locations == null)
		{
			return;
		}
		// An entry may be an object carrying "id" or a bare id. Areas are only ever opened here,
		// and ids with no location are skipped.
		foreach (object area in areas.DenseArray)
		{
			Amf3Object obj = area as Amf3Object;
			// A null entry converts to 0, which looks up location 0.
			Location location = GameController.Instance.GetLocation(ToInt(obj != null ? obj["id"] : area, 0));
			if (location != null)
			{
				location.isOpen = true;
			}
		}
	}

	/// <summary>
	/// "score-stars,score-stars,..." for levels 1, 2, ...
	/// </summary>
	private void FillScores(string scores)
	{
		Dictionary<int, Level> levels = GameController.Instance.levels;
		if (levels == null || string.IsNullOrEmpty(scores))
		{
			return;
		}
		// For example, "1200-3,900-2" gives level 1 a score of 1200 with 3 stars, and level 2 900
		// with 2 stars. An entry without a dash, or with no matching level, is skipped without
		// shifting later positions. A non-numeric part makes Convert.ToInt32 throw
		// FormatException, which ends the whole fill.
		string[] parts = scores.Split(',');
		for (int i = 0; i < parts.Length; i++)
		{
			string[] pair = parts[i].Split('-');
			Level level;
			if (pair.Length < 2 || !levels.TryGetValue(i + 1, out level))
			{
				continue;
			}
			level.userTopScore = ToInt(pair[0], 0);
			level.userStars = ToInt(pair[1], 0);
		}
	}

	#endregion

	#region Lives

	public int lives = 0;
	public int maxLives = 5;
	public float lifeTimeDelta = 0f;
	public float lifeTimeLeft = 0f;
	public float unlimTimeLeft = 0f;

	public void InitLives(Amf3Array livesData)
	{
		if (livesData == null)
		{
			return;
		}
		Dictionary<string, object> data = livesData.AssociativeArray;
		lives = ToInt(Get(data, "lives"), lives);
		maxLives = ToInt(Get(data, "lifeSlots"), maxLives);
		// The float fields are read through ToInt. A fractional server value is rounded to the
		// nearest integer (halves to even), and the fallback drops the current value's fraction.
		lifeTimeDelta = ToInt(Get(data, "lifeTimeDelta"), (int)lifeTimeDelta);
		lifeTimeLeft = ToInt(Get(data, "lifeTimeLeft"), (int)lifeTimeLeft);
		unlimTimeLeft = ToInt(Get(data, "unlimTimeLeft"), (int)unlimTimeLeft);
		if (GameController.Instance.lives != null)
		{
			GameController.Instance.lives.Init();
		}
	}

	#endregion

	private static object Get(Dictionary<string, object> data, string key)
	{
		object value;
		return data != null && data.TryGetValue(key, out value) ? value : null;
	}

	private static int ToInt(object value, int fallback)
	{
		// Strings are parsed with the invariant culture. A value outside the int range throws
		// OverflowException.
		return value == null ? fallback : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
	}
}
