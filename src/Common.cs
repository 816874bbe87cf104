/*
 * Static helpers: a persistent root object for controllers, an MD5 hex digest, a list shuffle and
 * two text formatters. None of them keep state between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: the holder of the controller singletons, hashing and text formatting.
/// </summary>
public static class Common
{
	public static Transform GetControllerHolder()
	{
		GameObject holder = GameObject.Find("Controllers");
		if (holder == null)
		{
			holder = new GameObject("Controllers");
		}
		// Marked on every call, which does no harm on an already persistent object and keeps the
		// holder across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(holder);
		return holder.transform;
	}

	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				// "x2" gives two lowercase hex digits per byte, so the result is always 32
				// characters.
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static List<T> ShuffleList<T>(List<T> list)
	{
		// Shuffles a copy, so the input list is left untouched.
		List<T> result = new List<T>(list);
		for (int i = result.Count - 1; i > 0; i--)
		{
			// Range's upper bound is exclusive for ints, so j can equal i.
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = result[i];
			result[i] = result[j];
			result[j] = tmp;
		}
		return result;
	}

	public static string StringMaxLength(string text, int maxLength, string suffix)
	{
		if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
		{
			return text ?? string.Empty;
		}
		// The suffix goes beyond maxLength: ("abcdef", 3, "...") returns "abc...".
		return text.Substring(0, maxLength) + suffix;
	}

	public static string PointsToFormatString(int points, bool shortForm)
	{
		if (shortForm && points >= 1000)
		{
			// Keeps at most one decimal: 1500 gives "1.5K" and 1999 rounds to "2K". Values below
			// 1000, or any value when shortForm is false, use the full grouped number instead.
			return (points / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
		}
		return points.ToString("N0", CultureInfo.InvariantCulture);
	}
}
