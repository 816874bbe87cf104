// Part of the stand-in for the Unity player: touches delivered as the UI kit delivers them (messages to
// the touched object) and a text view of what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace PlayerStandIn
{
	public static class PlayerInput
	{
		private static readonly string[] shownMembers = { "text", "spriteName", "key", "material", "clip" };
		// The level's board: the pieces on it say the cell they stand on.
		private static readonly string[] boards = { "PlayArea", "fieldsHolder" };

		public static GameObject Target(string name, out string why)
		{
			GameObject go = name.Contains("#") ? FindNumbered(name) : GameObject.Find(name);
			why = null;
			if (go == null)
			{
				why = "no active object " + name;
				return null;
			}
			Collider c = go.GetComponent<Collider>();
			if (c != null && !c.enabled)
			{
				why = name + " does not take touches (collider disabled)";
				return null;
			}
			return go;
		}

		private static GameObject finger;
		private static float liftAt;

		/// <summary>A tap; with hold above 0 a long press: the finger stays down until that many game seconds
		/// have run (through Step and Run), so what the press shows can be seen meanwhile.</summary>
		public static string Tap(string name, float hold = 0f)
		{
			string why;
			GameObject go = Target(name, out why);
			if (go == null)
			{
				return why;
			}
			Lift();
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			finger = go;
			liftAt = Time.realtimeSinceStartup + hold;
			if (hold <= 0f)
			{
				Lift();
			}
			return null;
		}

		private static void Lift()
		{
			GameObject go = finger;
			finger = null;
			if (go != null)
			{
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>One frame; a held finger lifts when its time is up.</summary>
		public static void Step()
		{
			Engine.Step();
			if (Time.realtimeSinceStartup >= liftAt - 0.001f)
			{
				Lift();
			}
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - 0.001f;
			while (Time.realtimeSinceStartup < end)
			{
				Step();
			}
		}

		public static string Drag(string name, float dx, float dy)
		{
			string why;
			GameObject go = Target(name, out why);
			if (go == null)
			{
				return why;
			}
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnDrag", new Vector2(dx, dy), SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			return null;
		}

		/// <summary>Each active object's path, numbered where several active objects share it (1, 2, ... in
		/// the order of Engine.Objects, which show follows), in its ancestors too ("Map/Levelicon(Clone)#3/Label").</summary>
		private static Dictionary<GameObject, string> Paths()
		{
			Dictionary<GameObject, string> paths = new Dictionary<GameObject, string>();
			List<GameObject> active = new List<GameObject>();
			foreach (GameObject go in Engine.Objects)
			{
				if (go.activeInHierarchy)
				{
					active.Add(go);
				}
			}
			for (int depth = 0; paths.Count < active.Count; depth++)
			{
				Dictionary<string, List<GameObject>> same = new Dictionary<string, List<GameObject>>();
				foreach (GameObject go in active)
				{
					Transform parent = go.transform.parent;
					if (Depth(go) != depth)
					{
						continue;
					}
					string path = parent == null ? go.name : paths[parent.gameObject] + "/" + go.name;
					if (!same.ContainsKey(path))
					{
						same[path] = new List<GameObject>();
					}
					same[path].Add(go);
				}
				foreach (KeyValuePair<string, List<GameObject>> group in same)
				{
					for (int i = 0; i < group.Value.Count; i++)
					{
						paths[group.Value[i]] = group.Value.Count > 1 ? group.Key + "#" + (i + 1) : group.Key;
					}
				}
			}
			return paths;
		}

		private static int Depth(GameObject go)
		{
			int depth = 0;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				depth++;
			}
			return depth;
		}

		/// <summary>The active object of a path whose parts may carry a number as show gives them
		/// ("Levelicon(Clone)#3", "GiftLine(Clone)#2/AcceptButton"): the Nth of the objects of that path.</summary>
		private static GameObject FindNumbered(string name)
		{
			Dictionary<GameObject, string> paths = Paths();
			string[] parts = name.Split('/');
			foreach (GameObject go in Engine.Objects)
			{
				string path;
				string[] steps = paths.TryGetValue(go, out path) ? path.Split('/') : new string[0];
				bool found = steps.Length >= parts.Length;
				for (int i = 1; found && i <= parts.Length; i++)
				{
					string step = steps[steps.Length - i], part = parts[parts.Length - i];
					found = step == part || !part.Contains("#") && step.StartsWith(part + "#");
				}
				if (found)
				{
					return go;
				}
			}
			return null;
		}

		private static bool IsDialog(Type t)
		{
			for (; t != null; t = t.BaseType)
			{
				if (t.Name == "DialogsParent")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The scene, the open dialogs and every drawn label text, sprite name, localisation key
		/// and texture material, and every playing sound, of the active objects, one a line, with a widget's
		/// alpha below 1, a source's volume and a board piece's cell (and scale when not 1); nothing under a
		/// disabled UIPanel is drawn. An object that shares its path with other
		/// active objects is numbered ("Levelicon(Clone)#3"), and a command can name it so.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene ").Append(Application.loadedLevelName).Append('\n');
			Dictionary<GameObject, string> paths = Paths();
			List<string> lines = new List<string>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy || Hidden(go))
				{
					continue;
				}
				foreach (Component c in go.GetComponents(typeof(Component)))
				{
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled || c is AudioSource && !((AudioSource)c).isPlaying)
					{
						continue;
					}
					if (IsDialog(c.GetType()))
					{
						sb.Append("dialog ").Append(go.name).Append('\n');
					}
					foreach (string member in shownMembers)
					{
						string value = Read(c, member);
						if (!string.IsNullOrEmpty(value))
						{
							lines.Add(paths[go] + "  " + c.GetType().Name + "." + member + " = \"" + value + "\"" + Drawn(c));
						}
					}
				}
			}
			foreach (string line in lines)
			{
				sb.Append(line).Append('\n');
			}
			return sb.ToString();
		}

		private static bool Hidden(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				UIPanel panel = t.GetComponent<UIPanel>();
				if (panel != null && !panel.enabled)
				{
					return true;
				}
			}
			return false;
		}

		private static string Drawn(Component c)
		{
			string text = "";
			UIWidget w = c as UIWidget;
			if (w != null && w.alpha < 1f)
			{
				text += "  alpha " + Number(w.alpha);
			}
			if (c is AudioSource)
			{
				text += "  volume " + Number(((AudioSource)c).volume);
			}
			Transform t = c.transform;
			if (w != null && t.parent != null && Array.IndexOf(boards, t.parent.gameObject.name) >= 0)
			{
				text += "  cell " + Mathf.RoundToInt(t.localPosition.x / w.width) + "," + Mathf.RoundToInt(-t.localPosition.y / w.height);
				if (t.localScale.x != 1f)
				{
					text += "  scale " + Number(t.localScale.x);
				}
			}
			return text;
		}

		private static string Number(float value)
		{
			return value.ToString("0.##", CultureInfo.InvariantCulture);
		}

		/// <summary>A member's string, or the name of the asset it holds.</summary>
		private static string Read(Component c, string member)
		{
			FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo p = f == null ? c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
			object value = f != null ? f.GetValue(c) : p != null ? p.GetValue(c) : null;
			UnityEngine.Object asset = value as UnityEngine.Object;
			return asset && !(asset is Component) && !(asset is GameObject) ? asset.name : value as string;
		}
	}
}
