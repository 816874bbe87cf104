// The engine stand-in's own runtime control (not Unity API): the frame loop, the simulated clock,
// object registry, message dispatch, coroutines, invokes, destruction, cloning and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame is exactly 1/30 s before timeScale, where the length of a Unity frame follows
		/// the real time that frame takes.
		/// </summary>
		internal const float FrameTime = 1f / 30f;
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Action<string> SceneBuilder;
		public static Action<string> SceneLoaded;
		public static Action<string> Log = delegate(string text) { System.Console.WriteLine(text); };
		public static float RequestTimeoutSeconds = 10f;

		internal static double time;
		internal static float deltaTime;
		internal static double realtime;
		internal static float timeScale = 1f;
		internal static int frameCount;
		internal static string loadedLevelName = "";
		internal static int loadedLevel;

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
		private static readonly List<Task> tracked = new List<Task>();
		private static readonly List<KeyValuePair<Func<bool>, Action>> callbacks = new List<KeyValuePair<Func<bool>, Action>>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static int building;

		private sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double time;
			public int frame;
		}

		#region Control

		public static IEnumerable<GameObject> Objects
		{
			get
			{
				List<GameObject> live = new List<GameObject>();
				foreach (GameObject go in objects)
				{
					if (!go.destroyed && !IsAsset(go))
					{
						live.Add(go);
					}
				}
				return live;
			}
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parentTransform == null)
					{
						DestroyNow(go);
					}
				}
				objects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			callbacks.Clear();
			lock (tracked)
			{
				tracked.Clear();
			}
			time = 0;
			deltaTime = 0f;
			realtime = 0;
			frameCount = 0;
			timeScale = 1f;
			loadedLevelName = "";
			loadedLevel = 0;
			Random.Reseed();
			PlayerPrefs.Reload();
		}

		public static void Step()
		{
			// Each frame first waits on the tracked tasks, all within one RequestTimeoutSeconds
			// budget, so network answers arrive in a set frame; Unity never holds a frame for
			// them.
			WaitForTracked();
			frameCount++;
			// Real time here is the frame count over 30, not Unity's wall clock, and timeScale
			// does not touch it: at timeScale 0.5 a frame adds 1/30 s here but 1/60 s to time.
			realtime = frameCount / 30.0;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			RunCallbacks();

			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.live && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					// Start is a plain call whose return value is dropped, so a Start that returns
					// IEnumerator only creates its iterator and never runs its body, where Unity
					// runs it as a coroutine.
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.live && mb.started && !mb.destroyed)
				{
					Call(mb, "Update");
				}
			}
			ResumeCoroutines(false);
			RunInvokes();
			ResumeCoroutines(true);
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done; });
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				DestroyNow(pendingDestroy[i]);
			}
			pendingDestroy.Clear();
			objects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, bool> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.Key, load.Value);
			}
		}

		public static void Run(float seconds)
		{
			double end = realtime + seconds;
			while (realtime < end - 0.0001)
			{
				Step();
			}
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = realtime + maxSeconds;
			while (!done())
			{
				if (realtime >= end - 0.0001)
				{
					return false;
				}
				Step();
			}
			return true;
		}

		public static void Track(Task task)
		{
			lock (tracked)
			{
				tracked.Add(task);
			}
		}

		public static void Pause(bool paused)
		{
			foreach (GameObject go in Objects)
			{
				if (go.activeInHierarchy)
				{
					Send(go, "OnApplicationPause", paused);
				}
			}
		}

		/// <summary>Makes an object a prefab: a template outside the scene that gets no messages and is
		/// not found, whose Instantiate copies are ordinary scene objects.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.asset = true;
		}

		/// <summary>For the stand-ins: runs callback on the game thread at the start of the first frame that
		/// finds ready() true (ready null: the next frame), as the plug-ins' hidden objects do.</summary>
		internal static void When(Func<bool> ready, Action callback)
		{
			callbacks.Add(new KeyValuePair<Func<bool>, Action>(ready, callback));
		}

		private static void RunCallbacks()
		{
			foreach (KeyValuePair<Func<bool>, Action> c in callbacks.ToArray())
			{
				if (c.Key == null || c.Key())
				{
					callbacks.Remove(c);
					try
					{
						c.Value();
					}
					catch (Exception e)
					{
						Log("Exception in a callback: " + e);
					}
				}
			}
		}

		/// <summary>For the stand-ins: the first file or folder at this relative path found in the current
		/// folder, the program's folder or one of their parents; null if none.</summary>
		internal static string FindUp(string relativePath)
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, relativePath);
					if (File.Exists(candidate) || Directory.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			return null;
		}

		private static void WaitForTracked()
		{
			Task[] pending;
			lock (tracked)
			{
				pending = tracked.ToArray();
				tracked.Clear();
			}
			DateTime deadline = DateTime.UtcNow.AddSeconds(RequestTimeoutSeconds);
			foreach (Task task in pending)
			{
				TimeSpan left = deadline - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
				{
					break;
				}
				try
				{
					task.Wait(left);
				}
				catch (Exception)
				{
				}
			}
		}

		#endregion

		#region Objects

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		private static bool IsAsset(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parentTransform)
			{
				if (t.owner.asset)
				{
					return true;
				}
			}
			return false;
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root, list);
			return list;
		}

		private static void AddTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
			{
				AddTree(child.owner, list);
			}
		}

		internal static bool PathMatches(GameObject go, string[] path)
		{
			Transform t = go.transform;
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (t == null || t.owner.name != path[i])
				{
					return false;
				}
				t = t.parentTransform;
			}
			return true;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		#endregion

		#region Lifecycle

		internal static void Refresh(MonoBehaviour mb)
		{
			if (building > 0 || mb.destroyed)
			{
				return;
			}
			if (!mb.awoken && mb.gameObject.activeInHierarchy)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			UpdateLive(mb);
		}

		internal static void RefreshTree(GameObject root)
		{
			if (building > 0)
			{
				return;
			}
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Tree(root))
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour)
					{
						list.Add((MonoBehaviour)c);
					}
				}
			}
			RefreshAll(list);
		}

		private static void RefreshAll(List<MonoBehaviour> list)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy)
				{
					mb.awoken = true;
					Call(mb, "Awake");
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				UpdateLive(mb);
			}
		}

		private static void UpdateLive(MonoBehaviour mb)
		{
			if (mb.destroyed)
			{
				return;
			}
			bool active = mb.gameObject.activeInHierarchy;
			bool want = active && mb.awoken && mb.enabled;
			if (want && !mb.live)
			{
				mb.live = true;
				Call(mb, "OnEnable");
			}
			else if (!want && mb.live)
			{
				mb.live = false;
				Call(mb, "OnDisable");
			}
			if (!active)
			{
				StopCoroutines(mb);
			}
		}

		#endregion

		#region Messages

		private static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methodCache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				methodCache[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Members))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				byName[name] = found;
			}
			return found;
		}

		private static MethodInfo Parameterless(Type type, string name)
		{
			foreach (MethodInfo m in Methods(type, name))
			{
				if (m.GetParameters().Length == 0)
				{
					return m;
				}
			}
			return null;
		}

		private static MethodInfo ForValue(Type type, string name, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null)
					{
						none = m;
					}
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
				{
					if (value != null || none == null)
					{
						return m;
					}
				}
			}
			return none;
		}

		private static void Invoke(MonoBehaviour target, MethodInfo method, object value)
		{
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Log("Exception in " + target.GetType().Name + "." + method.Name + ": " + e.InnerException);
			}
		}

		internal static void Call(MonoBehaviour target, string name)
		{
			MethodInfo m = Parameterless(target.GetType(), name);
			if (m != null)
			{
				Invoke(target, m, null);
			}
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				MethodInfo m = ForValue(mb.GetType(), name, value);
				if (m != null)
				{
					received = true;
					Invoke(mb, m, value);
				}
			}
			return received;
		}

		#endregion

		#region Coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		private static bool HostAlive(Coroutine c)
		{
			return !c.owner.destroyed && c.owner.gameObject.activeInHierarchy;
		}

		private static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (!HostAlive(c))
				{
					c.done = true;
					return;
				}
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Log("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator)
				{
					c.stack.Push((IEnumerator)yielded);
					continue;
				}
				c.waitingFor = yielded;
				c.waitFrame = frameCount;
				if (yielded is WaitForSeconds)
				{
					c.resumeTime = time + ((WaitForSeconds)yielded).seconds;
				}
				return;
			}
		}

		private static bool Ready(Coroutine c)
		{
			if (c.waitFrame >= frameCount)
			{
				return false;
			}
			object w = c.waitingFor;
			if (w is WaitForSeconds)
			{
				return time >= c.resumeTime;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is WWW)
			{
				return ((WWW)w).isDone;
			}
			return true;
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (!HostAlive(c))
				{
					c.done = true;
					continue;
				}
				bool atEnd = c.waitingFor is WaitForEndOfFrame;
				if (endOfFrame ? atEnd && c.waitFrame <= frameCount : !atEnd && Ready(c))
				{
					Advance(c);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == (object)owner)
				{
					c.done = true;
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			Invocation i = new Invocation();
			i.target = target;
			i.method = method;
			i.time = time + delay;
			i.frame = frameCount;
			invokes.Add(i);
		}

		private static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.frame >= frameCount || time < i.time)
				{
					continue;
				}
				invokes.Remove(i);
				if (i.target.destroyed)
				{
					continue;
				}
				MethodInfo m = Parameterless(i.target.GetType(), i.method);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
					continue;
				}
				Invoke(i.target, m, null);
			}
		}

		#endregion

		#region Destruction and cloning

		internal static void DestroyLater(Object obj)
		{
			if (obj && !pendingDestroy.Contains(obj))
			{
				pendingDestroy.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = Tree(go);
				List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components)
					{
						if (c is MonoBehaviour)
						{
							behaviours.Add((MonoBehaviour)c);
						}
					}
				}
				foreach (MonoBehaviour mb in behaviours)
				{
					if (mb.live && !mb.destroyed)
					{
						mb.live = false;
						Call(mb, "OnDisable");
					}
				}
				foreach (MonoBehaviour mb in behaviours)
				{
					if (mb.awoken && !mb.destroyed)
					{
						Call(mb, "OnDestroy");
					}
				}
				Transform parent = go.transform.parentTransform;
				if (parent != null)
				{
					parent.children.Remove(go.transform);
				}
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
					{
						c.destroyed = true;
					}
				}
				return;
			}
			Component component = obj as Component;
			if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && mb.live)
				{
					mb.live = false;
					Call(mb, "OnDisable");
				}
				if (mb != null && mb.awoken)
				{
					Call(mb, "OnDestroy");
				}
				component.owner.components.Remove(component);
				component.destroyed = true;
				return;
			}
			obj.destroyed = true;
		}

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try
			{
				root = CopyObject(source, null, map);
				root.name = source.name + "(Clone)";
				root.transform.localPosition = source.transform.position;
				root.transform.localRotation = source.transform.WorldRotation;
				foreach (KeyValuePair<object, object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				building--;
			}
			RefreshTree(root);
			return (Object)map[original];
		}

		private static GameObject CopyObject(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = go;
				if (c is Behaviour)
				{
					((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
				}
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children.ToArray())
			{
				CopyObject(child.owner, t, map);
			}
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Members))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					// Private and unserializable fields are copied too, all but [NonSerialized]
					// ones and delegates, where Unity's Instantiate copies only serialized fields.
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(CopyValue(array.GetValue(i), map), i);
					}
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			// Other reference values, such as a Dictionary or a plain class instance, end up
			// shared with the original, where Unity copies serializable classes by value and does
			// not copy dictionaries.
			return value;
		}

		#endregion

		#region Scenes

		internal static void QueueLoad(string name, bool additive)
		{
			pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
		}

		private static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad)
					{
						DestroyNow(go);
					}
				}
				objects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
				loadedLevelName = name;
				// A name not in Application's scene list gives loadedLevel -1 and is still built,
				// where Unity refuses to load a scene that is not in the build.
				loadedLevel = Application.SceneIndex(name);
			}
			int before = objects.Count;
			if (SceneBuilder == null)
			{
				Debug.LogWarning("No scene builder: scene " + name + " is empty.");
			}
			building++;
			try
			{
				if (SceneBuilder != null)
				{
					SceneBuilder(name);
				}
			}
			catch (Exception e)
			{
				Log("Exception while building scene " + name + ": " + e);
			}
			finally
			{
				building--;
			}
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			for (int i = before; i < objects.Count; i++)
			{
				foreach (Component c in objects[i].components.ToArray())
				{
					if (c is MonoBehaviour)
					{
						list.Add((MonoBehaviour)c);
					}
				}
			}
			RefreshAll(list);
			if (SceneLoaded != null)
			{
				SceneLoaded(name);
			}
		}

		#endregion
	}
}
