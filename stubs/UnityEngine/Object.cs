// Stand-in for UnityEngine.Object: name, destruction ("fake null"), cloning and lookups.
using System;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Unity writes the full type name here, such as "Cube (UnityEngine.GameObject)"; this stub
		/// writes only the short type name.
		/// </summary>
		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.DestroyLater(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Engine.DestroyLater(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// The allowDestroyingAssets flag is ignored here, whereas Unity refuses to destroy an
		/// asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type, false))
			{
				return o;
			}
			return null;
		}
	}
}
