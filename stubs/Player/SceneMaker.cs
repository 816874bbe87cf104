// Part of the stand-in for the Unity player: builds scene objects from SceneNodes, resolving component
// type names at run time, and fills the inspector fields a table leaves empty the way a scene would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace PlayerStandIn
{
	public static class SceneMaker
	{
		private const int MaxDepth = 3;
		private static readonly Assembly game = typeof(UnityEngine.Object).Assembly;
		private static readonly HashSet<string> warned = new HashSet<string>();

		private sealed class Build
		{
			public readonly Dictionary<SceneNode, GameObject> made = new Dictionary<SceneNode, GameObject>();
			public readonly List<SceneNode> order = new List<SceneNode>();
			public readonly HashSet<KeyValuePair<Component, string>> set = new HashSet<KeyValuePair<Component, string>>();
		}

		public static Type Resolve(string typeName)
		{
			Type t = game.GetType(typeName) ?? game.GetType("UnityEngine." + typeName);
			if (t == null)
			{
				Warn("type " + typeName + " does not exist (yet); skipped");
			}
			return t;
		}

		private static void Warn(string text)
		{
			if (warned.Add(text))
			{
				Engine.Log("[Player] " + text);
			}
		}

		public static List<GameObject> BuildAll(IEnumerable<SceneNode> roots)
		{
			Build b = new Build();
			List<GameObject> result = new List<GameObject>();
			foreach (SceneNode root in roots)
			{
				if (root.OnlyIfMissing && GameObject.Find(root.Name) != null)
				{
					continue;
				}
				result.Add(Create(b, root, null));
			}
			foreach (SceneNode node in b.order.ToArray())
			{
				foreach (KeyValuePair<string, object> v in node.Values)
				{
					Assign(b, node, v.Key, v.Value);
				}
			}
			foreach (SceneNode node in b.order)
			{
				Fill(b, b.made[node], 0);
			}
			foreach (SceneNode node in b.order)
			{
				if (!node.Active)
				{
					// A loaded Unity scene keeps inactive objects inactive from the start; here
					// they are switched off only after every object is built, assigned and filled.
					b.made[node].SetActive(false);
				}
			}
			return result;
		}

		private static GameObject Create(Build b, SceneNode node, GameObject parent)
		{
			GameObject existing;
			if (b.made.TryGetValue(node, out existing))
			{
				return existing;
			}
			GameObject go = new GameObject(node.Name);
			b.made[node] = go;
			b.order.Add(node);
			if (node.Prefab)
			{
				Engine.MakePrefab(go);
			}
			else if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			foreach (string typeName in node.Components)
			{
				Type t = Resolve(typeName);
				if (t != null)
				{
					go.AddComponent(t);
				}
			}
			foreach (SceneNode child in node.Children)
			{
				Create(b, child, go);
			}
			foreach (KeyValuePair<string, object> v in node.Values)
			{
				SceneNode one = v.Value as SceneNode;
				if (one != null)
				{
					Create(b, one, go);
				}
				SceneNode[] many = v.Value as SceneNode[];
				if (many != null)
				{
					foreach (SceneNode n in many)
					{
						Create(b, n, go);
					}
				}
			}
			return go;
		}

		#region Values from the table

		private static void Assign(Build b, SceneNode node, string key, object value)
		{
			GameObject go = b.made[node];
			string typeName = null;
			string member = key;
			int dot = key.LastIndexOf('.');
			if (dot > 0)
			{
				typeName = key.Substring(0, dot);
				member = key.Substring(dot + 1);
			}
			foreach (Component c in go.GetComponents(typeof(Component)))
			{
				if (c is Transform || (typeName != null && c.GetType().Name != typeName))
				{
					continue;
				}
				FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
				PropertyInfo p = f == null ? c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
				if (f == null && (p == null || !p.CanWrite))
				{
					continue;
				}
				Type type = f != null ? f.FieldType : p.PropertyType;
				object converted = Convert(b, go, member, type, value);
				if (f != null)
				{
					f.SetValue(c, converted);
				}
				else
				{
					p.SetValue(c, converted);
				}
				b.set.Add(new KeyValuePair<Component, string>(c, member));
				return;
			}
			foreach (string component in node.Components)
			{
				if (Resolve(component) == null)
				{
					return;
				}
			}
			Warn(node.Name + ": no component has a member " + key + "; not set");
		}

		private static object Convert(Build b, GameObject owner, string member, Type type, object value)
		{
			if (value == null)
			{
				return null;
			}
			SceneNode node = value as SceneNode;
			if (node != null)
			{
				return Of(b.made[node], type);
			}
			Type element = type.IsArray ? type.GetElementType() : null;
			SceneNode[] nodes = value as SceneNode[];
			if (nodes != null && element != null)
			{
				Array array = Array.CreateInstance(element, nodes.Length);
				for (int i = 0; i < nodes.Length; i++)
				{
					array.SetValue(Of(b.made[nodes[i]], element), i);
				}
				return array;
			}
			if (value is int && element != null && typeof(UnityEngine.Object).IsAssignableFrom(element))
			{
				Array array = Array.CreateInstance(element, (int)value);
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(Make(b, owner, member + i, element, 0), i);
				}
				return array;
			}
			string[] names = value as string[];
			if (names != null && element != null && typeof(UnityEngine.Object).IsAssignableFrom(element))
			{
				Array array = Array.CreateInstance(element, names.Length);
				for (int i = 0; i < names.Length; i++)
				{
					array.SetValue(Make(b, owner, names[i], element, 0), i);
				}
				return array;
			}
			string text = value as string;
			if (text != null && text.StartsWith("@", StringComparison.Ordinal) && type != typeof(string))
			{
				GameObject target = Lookup(b, text.Substring(1));
				if (target == null)
				{
					Warn("no object " + text + " for " + owner.name + "." + member);
					return null;
				}
				return Of(target, type);
			}
			if (text != null && typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				return Make(b, owner, text, type, 0);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, value.ToString());
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		private static GameObject Lookup(Build b, string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in b.made.Values)
			{
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 1; i >= 0 && match; i--)
				{
					match = t != null && t.gameObject.name == parts[i];
					t = t == null ? null : t.parent;
				}
				if (match)
				{
					return go;
				}
			}
			return null;
		}

		private static object Of(GameObject go, Type type)
		{
			if (type == typeof(GameObject))
			{
				return go;
			}
			// A Unity scene reference points at a component that is already there; here a missing
			// one is added to the target object.
			return go.GetComponent(type) ?? go.AddComponent(type);
		}

		#endregion

		#region Fields a scene fills

		/// <summary>A child object named after the member carrying the component (filled in turn), an empty
		/// child for a GameObject, or a blank placeholder for art.</summary>
		private static object Make(Build b, GameObject owner, string name, Type type, int depth)
		{
			if (type == typeof(GameObject) || type == typeof(Transform))
			{
				GameObject child = Child(owner, name);
				return type == typeof(GameObject) ? (object)child : child.transform;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject child = Child(owner, name);
				Component c = child.AddComponent(type);
				if (type == typeof(UILocalize))
				{
					child.AddComponent<UILabel>();
				}
				Fill(b, child, depth + 1);
				return c;
			}
			if (type == typeof(Shader))
			{
				return Shader.Find("Unlit/Transparent Colored");
			}
			// These are placeholders where Unity would load the real asset: a blank 8 by 8
			// texture, an empty clip, or a new material on the shader above, each named as given.
			UnityEngine.Object art = type == typeof(Material) ? new Material(Shader.Find("Unlit/Transparent Colored"))
				: type == typeof(AudioClip) ? new AudioClip() : (UnityEngine.Object)new Texture2D(8, 8);
			art.name = name;
			return art;
		}

		private static GameObject Child(GameObject owner, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = owner.transform;
			return child;
		}

		/// <summary>
		/// Unity still serializes a public field marked HideInInspector; here such a field counts
		/// as not serialized, so Fill leaves it alone.
		/// </summary>
		private static bool Serialized(FieldInfo f)
		{
			foreach (object a in f.GetCustomAttributes(true))
			{
				if (a is HideInInspector || a is NonSerializedAttribute)
				{
					return false;
				}
			}
			return !f.IsInitOnly;
		}

		/// <summary>
		/// Unity leaves an object field that a scene never assigned as null; here it instead gets
		/// an existing component, or a new child or placeholder, nesting at most MaxDepth levels.
		/// </summary>
		private static void Fill(Build b, GameObject go, int depth)
		{
			foreach (Component c in go.GetComponents(typeof(Component)))
			{
				if (c is Transform)
				{
					continue;
				}
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					Type type = f.FieldType;
					if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || !Serialized(f))
					{
						continue;
					}
					if ((UnityEngine.Object)f.GetValue(c) || b.set.Contains(new KeyValuePair<Component, string>(c, f.Name)))
					{
						continue;
					}
					object value = Existing(c, type);
					if (value == null && depth < MaxDepth)
					{
						value = Make(b, go, f.Name, type, depth);
					}
					if (value != null)
					{
						f.SetValue(c, value);
					}
				}
			}
		}

		/// <summary>A component the scene would have wired instead of a new child: one of the object itself
		/// (its collider, say), or a controller (not a widget) on an ancestor.</summary>
		private static object Existing(Component owner, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
			{
				return null;
			}
			Component own = owner.gameObject.GetComponent(type);
			if (own != null && own != owner)
			{
				return own;
			}
			if (type.Namespace == "UnityEngine" || type.Name.StartsWith("UI", StringComparison.Ordinal))
			{
				return null;
			}
			for (Transform t = owner.transform.parent; t != null; t = t.parent)
			{
				Component up = t.gameObject.GetComponent(type);
				if (up != null)
				{
					return up;
				}
			}
			return null;
		}

		#endregion
	}
}
