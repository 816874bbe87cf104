/*
 * Holds game settings as static fields with built-in defaults and keeps the loaded sound clips.
 * Init overwrites the settings key by key from the associative part of the server's AMF3 config
 * array. Each Str or Int read falls back to the field's current value, so a missing or null key
 * leaves the default, or an earlier Init's value, in place. Init also seeds GameController's
 * free-coins countdown, so GameController.Instance must be usable when Init runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Amf;

/// <summary>
/// Game settings: defaults here, replaced by the server's config array at init; and the sound clips.
/// </summary>
public static class Config
{
	public static string RESOURCES_PART_URL = "resources";
	public static string livesXpromoUrl = string.Empty;
	public static string FACEBOOK_PAGE_ID = string.Empty;
	public static string SUPPORT_EMAIL = string.Empty;
	public static string notification_title = "Lives are full";
	public static string notification_description = "Your lives are full, come back and play!";

	public static int free_coins_timer = 600;
	public static int free_coins_amount = 10;
	public static int free_coins_levels_panel = 10;
	public static int boosterTimeLimit = 86400;
	public static int livesTimeLimit = 86400;
	public static int boostersLimit = 10;
	/// <summary>
	/// Kept as the raw comma-separated string; nothing here splits it.
	/// </summary>
	public static string dailyBonus_returnDays = "50,100,150,200,250";
	public static int dailyBonus_friendBonus = 10;
	public static int extra_moves = 5;
	/// <summary>
	/// Keyed by the integer ids parsed from the config's keys; Init swaps in a new dictionary only
	/// when the config carries coinsSlashedPrices as an AMF3 array.
	/// </summary>
	public static Dictionary<int, string> coinsSlashedPrices = new Dictionary<int, string>();

	public static int reward_for_moves_remains = 1000;
	public static int amulet_piece_getting_score = 1000;
	public static int score_threeGems = 60;
	public static int score_powerGem = 120;
	public static int score_starGem = 200;
	public static int score_hiperGem = 300;

	/// <summary>
	/// Both dictionaries hold the same clip objects, one keyed by enum value and one by that
	/// value's name, e.g. soundEffectsTypes.game_swap under "game_swap".
	/// </summary>
	public static Dictionary<soundEffectsTypes, AudioClip> allAudioClips = new Dictionary<soundEffectsTypes, AudioClip>();
	public static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

	public static void Init(Amf3Array config)
	{
		Dictionary<string, object> c = config.AssociativeArray;
		RESOURCES_PART_URL = Str(c, "RESOURCES_PART_URL", RESOURCES_PART_URL);
		FACEBOOK_PAGE_ID = Str(c, "FACEBOOK_PAGE_ID", FACEBOOK_PAGE_ID);
		SUPPORT_EMAIL = Str(c, "SUPPORT_EMAIL", SUPPORT_EMAIL);
		notification_title = Str(c, "notification_title", notification_title);
		notification_description = Str(c, "notification_description", notification_description);
		free_coins_timer = Int(c, "free_coins_timer", free_coins_timer);
		free_coins_amount = Int(c, "free_coins_amount", free_coins_amount);
		free_coins_levels_panel = Int(c, "free_coins_levels_panel", free_coins_levels_panel);
		boosterTimeLimit = Int(c, "boosterTimeLimit", boosterTimeLimit);
		livesTimeLimit = Int(c, "livesTimeLimit", livesTimeLimit);
		boostersLimit = Int(c, "boostersLimit", boostersLimit);
		dailyBonus_returnDays = Str(c, "dailyBonus_returnDays", dailyBonus_returnDays);
		dailyBonus_friendBonus = Int(c, "dailyBonus_friendBonus", dailyBonus_friendBonus);
		extra_moves = Int(c, "extra_moves", extra_moves);
		reward_for_moves_remains = Int(c, "reward_for_moves_remains", reward_for_moves_remains);
		amulet_piece_getting_score = Int(c, "amulet_piece_getting_score", amulet_piece_getting_score);
		score_threeGems = Int(c, "score_threeGems", score_threeGems);
		score_powerGem = Int(c, "score_powerGem", score_powerGem);
		score_starGem = Int(c, "score_starGem", score_starGem);
		score_hiperGem = Int(c, "score_hiperGem", score_hiperGem);

		object slashed;
		// Any other type, or no key, keeps the previous dictionary; entries whose key is not an
		// integer or whose value is null are dropped.
		if (c.TryGetValue("coinsSlashedPrices", out slashed) && slashed is Amf3Array)
		{
			coinsSlashedPrices = new Dictionary<int, string>();
			foreach (KeyValuePair<string, object> price in ((Amf3Array)slashed).AssociativeArray)
			{
				int id;
				if (int.TryParse(price.Key, out id) && price.Value != null)
				{
					coinsSlashedPrices[id] = price.Value.ToString();
				}
			}
		}

		// Only a timer that has run out, or was never started, is reset to free_coins_timer, so
		// running Init again does not restart a running countdown.
		if (GameController.Instance.currentFreeCoinsTimer <= 0f)
		{
			GameController.Instance.currentFreeCoinsTimer = free_coins_timer;
		}
	}

	public static void LoadSoundEffects()
	{
		foreach (soundEffectsTypes effect in Enum.GetValues(typeof(soundEffectsTypes)))
		{
			// A clip already loaded is kept, but a null entry from a failed load is retried, since
			// Resources.Load returns null when no asset exists at the path.
			if (!allAudioClips.ContainsKey(effect) || allAudioClips[effect] == null)
			{
				AudioClip clip = Resources.Load<AudioClip>("Sounds/" + effect.ToString());
				allAudioClips[effect] = clip;
				audioClips[effect.ToString()] = clip;
			}
		}
	}

	private static string Str(Dictionary<string, object> c, string key, string fallback)
	{
		object value;
		return c.TryGetValue(key, out value) && value != null ? value.ToString() : fallback;
	}

	private static int Int(Dictionary<string, object> c, string key, int fallback)
	{
		object value;
		// Convert with the invariant culture accepts boxed numbers and numeric strings such as
		// "600"; a double is rounded to even, so 2.5 becomes 2, and a non-numeric string throws
		// FormatException.
		return c.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : fallback;
	}
}
