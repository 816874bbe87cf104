// The stand-in for the Unity player: loads the first scene from the scene table, runs frames and
// passes typed commands to the game as touches.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace PlayerStandIn
{
	public static class Program
	{
		private const string Usage = "commands: tap NAME [SECONDS] | drag NAME DX DY | wait SECONDS | pause | resume | show | quit";

		public static int Main()
		{
			SceneTable.Install();
			// Unity's player opens its first built scene by itself; here the start scene is loaded
			// by name.
			Application.LoadLevel("StartScene");
			Engine.Step();
			bool interactive = !System.Console.IsInputRedirected;
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(delegate()
			{
				string line;
				while ((line = System.Console.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();
			while (true)
			{
				string line;
				if (interactive)
				{
					if (!lines.TryTake(out line, 33))
					{
						if (lines.IsCompleted)
						{
							break;
						}
						// Unlike Unity's steady frame loop, frames advance here roughly every 33
						// ms at a terminal, or only after each command when input is redirected.
						PlayerInput.Step();
						continue;
					}
				}
				else if (!lines.TryTake(out line, Timeout.Infinite))
				{
					break;
				}
				if (!Execute(line.Trim(), !interactive))
				{
					break;
				}
				PlayerInput.Step();
			}
			PlayerPrefs.Save();
			return 0;
		}

		private static bool Execute(string line, bool echo)
		{
			if (line.Length == 0)
			{
				return true;
			}
			if (echo)
			{
				System.Console.WriteLine("> " + line);
			}
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			string problem = null;
			float seconds, dx, dy;
			switch (words[0])
			{
				case "tap":
					if (words.Length > 2 && Number(words[words.Length - 1], out seconds))
					{
						problem = PlayerInput.Tap(string.Join(" ", words, 1, words.Length - 2), seconds);
						break;
					}
					problem = PlayerInput.Tap(rest);
					break;
				case "drag":
					if (words.Length < 4 || !Number(words[words.Length - 2], out dx) || !Number(words[words.Length - 1], out dy))
					{
						problem = Usage;
						break;
					}
					problem = PlayerInput.Drag(string.Join(" ", words, 1, words.Length - 3), dx, dy);
					break;
				case "wait":
					if (words.Length != 2 || !Number(words[1], out seconds))
					{
						problem = Usage;
						break;
					}
					PlayerInput.Run(seconds);
					break;
				case "pause":
					Engine.Pause(true);
					break;
				case "resume":
					Engine.Pause(false);
					break;
				case "show":
					System.Console.Write(PlayerInput.Show());
					break;
				case "quit":
					return false;
				default:
					problem = Usage;
					break;
			}
			if (problem != null)
			{
				System.Console.WriteLine(problem);
			}
			return true;
		}

		private static bool Number(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}
}
