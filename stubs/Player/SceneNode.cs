// Part of the stand-in for the Unity player: one object of a scene as the scene file would hold it
// (name, components by type name, children, inspector values, active flag, prefab flag).
using System.Collections.Generic;

namespace PlayerStandIn
{
	public sealed class SceneNode
	{
		public readonly string Name;
		public readonly List<string> Components = new List<string>();
		public readonly List<SceneNode> Children = new List<SceneNode>();
		public readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();
		public bool Active = true;
		public bool Prefab;
		public bool OnlyIfMissing;

		public SceneNode(string name, params string[] components)
		{
			Name = name;
			Components.AddRange(components);
		}

		public SceneNode Add(params SceneNode[] children)
		{
			Children.AddRange(children);
			return this;
		}

		/// <summary>Sets a member ("field" or "Type.field") of a component of this object. A SceneNode
		/// value is built as a child (or as a prefab) and referenced; "@name" refers to another object of
		/// the scene, another string names an engine object made as a scene would (art: a blank placeholder);
		/// an int gives an array of engine objects that many elements; a string[] names them.</summary>
		public SceneNode Set(string member, object value)
		{
			Values.Add(new KeyValuePair<string, object>(member, value));
			return this;
		}

		public SceneNode Off()
		{
			Active = false;
			return this;
		}

		public SceneNode AsPrefab()
		{
			Prefab = true;
			return this;
		}

		/// <summary>Built only when no object of this name exists yet (objects kept across loads).</summary>
		public SceneNode Once()
		{
			OnlyIfMissing = true;
			return this;
		}
	}
}
