using System.Collections.Generic;

/// <summary>
/// In-place random order of a list.
/// </summary>
public static class ListExtensions
{
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int k = UnityEngine.Random.Range(0, i + 1);
			T value = list[k];
			list[k] = list[i];
			list[i] = value;
		}
	}
}
