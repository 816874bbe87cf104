// Stand-in for UnityEngine.GameObject: components, activation, lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool asset;
		internal bool active = true;
		private readonly Transform ownTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parent)
				{
					if (!t.owner.active || t.owner.asset)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.Refresh(mb);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.Tree(this))
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (!c.destroyed && c is T)
					{
						found.Add((T)c);
					}
				}
			}
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.Objects)
			{
				if (go.activeInHierarchy && Engine.PathMatches(go, path))
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// Unlike Unity, where BroadcastMessage defaults to RequireReceiver and logs an error when
		/// no object in the tree handles the message, this stub never logs and has no value or
		/// options overloads.
		/// </summary>
		public void BroadcastMessage(string methodName)
		{
			foreach (GameObject go in Engine.Tree(this))
			{
				if (go.activeInHierarchy)
				{
					Engine.Send(go, methodName, null);
				}
			}
		}
	}
}
