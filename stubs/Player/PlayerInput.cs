// Part of the stand-in for the Unity player: touches delivered as the UI kit delivers them (messages to
// the touched object) and a text view of what is on screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace PlayerStandIn
{
	public static class PlayerInput
	{
		private static readonly string[] shownMembers = { "text", "spriteName", "key" };

		public static GameObject Target(string name, out string why)
		{
			GameObject go = GameObject.Find(name);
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

		public static string Tap(string name)
		{
			string why;
			GameObject go = Target(name, out why);
			if (go == null)
			{
				return why;
			}
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return null;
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

		public static string Path(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				path = t.gameObject.name + "/" + path;
			}
			return path;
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

		/// <summary>The scene, the open dialogs and every shown label text, sprite name and
		/// localisation key of the active objects, one a line.</summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene ").Append(Application.loadedLevelName).Append('\n');
			List<string> lines = new List<string>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.GetComponents(typeof(Component)))
				{
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled)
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
							lines.Add(Path(go) + "  " + c.GetType().Name + "." + member + " = \"" + value + "\"");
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

		private static string Read(Component c, string member)
		{
			FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
			return f != null && f.FieldType == typeof(string) ? (string)f.GetValue(c) : null;
		}
	}
}
