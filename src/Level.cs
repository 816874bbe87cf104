/*
 * Holds one level's settings, the user's progress on it and the friends shown on it, plus helpers
 * that turn server values into int arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MyNullable
{
    public int id;
    public int locationId;
    public string name;
    public string description;
    public bool isOpen;
    public int userStars;
    public int userTopScore;
    public int userCurrentScore;
    public int gemsNo;
    public int moves;
    public int maxScore;
    public int[] stars;
    public string key;
    public string layout;
    public string layout2;
    public string layoutTutor;

    public Friend levelKing;
    public List<Friend> friendsOnLevel;

    /// <summary>
    /// Copies the elements in order into three slots. Fewer elements leave zeros, and each element
    /// must be a boxed int.
    /// </summary>
    public int[] ParseStarsSettings(Amf.Amf3Array stars)
    {
        var result = new int[3];
        int i = 0;
        foreach (int v in stars.DenseArray)
        { 
			result[i] = v;
            i++;
        }
        return result;
    }

    /// <summary>
    /// Each character becomes one digit, so "120" yields 1, 2, 0 followed by six zeros; the string
    /// is expected to hold at most nine digits.
    /// </summary>
    public int[] ParsePoacherSettings(string settings)
    {
        var result = new int[9];
        for (int i = 0; i < settings.Length; i++)
        {
            result[i] = int.Parse(settings[i].ToString());
        }
        return result;
    }
}
