// Stand-in game server: one player's state as the server keeps it (in memory).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class User
	{
		public const int LifeTimeDelta = 1800;
		public const int MaxLifeSlots = 8;

		public string UserId;
		public string FbId;
		public string Locale = "en_US";
		public int Coins = 500;
		public int Cash = 10;
		public int MaxLevel = 1;
		public Dictionary<int, int> Scores = new Dictionary<int, int>();
		public Dictionary<int, int> Stars = new Dictionary<int, int>();
		public SortedSet<int> Areas = new SortedSet<int> { 1 };
		public int Lives = 5;
		public int LifeSlots = 5;
		public double NextLifeAt;
		public double UnlimitedUntil;
		public Dictionary<string, int> Boosters = new Dictionary<string, int>();
		public Dictionary<string, double> Gifts = new Dictionary<string, double>();
		public DateTime LastLoginDay;
		public int Consecutive;
		public List<string> Purchases = new List<string>();
		/// <summary>Package ids of verified orders not yet credited.</summary>
		public List<int> PaidPackages = new List<int>();

		public void UpdateLives(double now)
		{
			if (Lives >= LifeSlots)
			{
				NextLifeAt = 0;
				return;
			}
			if (NextLifeAt <= 0)
			{
				NextLifeAt = now + LifeTimeDelta;
			}
			while (Lives < LifeSlots && now >= NextLifeAt)
			{
				Lives++;
				NextLifeAt += LifeTimeDelta;
			}
			if (Lives >= LifeSlots)
			{
				NextLifeAt = 0;
			}
		}

		public int LifeTimeLeft(double now)
		{
			return NextLifeAt > 0 ? (int)Math.Ceiling(NextLifeAt - now) : 0;
		}

		public int UnlimTimeLeft(double now)
		{
			return UnlimitedUntil > now ? (int)Math.Ceiling(UnlimitedUntil - now) : 0;
		}

		public int OverallScore()
		{
			int sum = 0;
			foreach (int s in Scores.Values)
			{
				sum += s;
			}
			return sum;
		}

		public string HighScores()
		{
			List<string> parts = new List<string>();
			for (int i = 1; i <= MaxLevel; i++)
			{
				int score, stars;
				if (!Scores.TryGetValue(i, out score))
				{
					break;
				}
				Stars.TryGetValue(i, out stars);
				parts.Add(score + "-" + stars);
			}
			return string.Join(",", parts);
		}

		public void MergeFrom(User other)
		{
			Coins += other.Coins;
			Cash += other.Cash;
			MaxLevel = Math.Max(MaxLevel, other.MaxLevel);
			foreach (KeyValuePair<int, int> s in other.Scores)
			{
				int mine;
				Scores.TryGetValue(s.Key, out mine);
				Scores[s.Key] = Math.Max(mine, s.Value);
			}
			foreach (KeyValuePair<int, int> s in other.Stars)
			{
				int mine;
				Stars.TryGetValue(s.Key, out mine);
				Stars[s.Key] = Math.Max(mine, s.Value);
			}
			Areas.UnionWith(other.Areas);
			foreach (KeyValuePair<string, int> b in other.Boosters)
			{
				int mine;
				Boosters.TryGetValue(b.Key, out mine);
				Boosters[b.Key] = mine + b.Value;
			}
			LifeSlots = Math.Max(LifeSlots, other.LifeSlots);
			UnlimitedUntil = Math.Max(UnlimitedUntil, other.UnlimitedUntil);
		}
	}
}
