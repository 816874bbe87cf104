// Stand-in for the object pool extensions: copies of a prefab are spawned from a pool of inactive copies (made when
// the pool is empty) and recycled into it by deactivating them.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
	private static readonly Dictionary<Component, Stack<Component>> pools = new Dictionary<Component, Stack<Component>>(ReferenceEqualityComparer.Instance);
	private static readonly Dictionary<Component, Component> prefabOf = new Dictionary<Component, Component>(ReferenceEqualityComparer.Instance);

	public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
	{
		Stack<Component> pool = PoolOf(prefab);
		for (int i = pool.Count; i < initialPoolSize; i++)
		{
			T obj = (T)Object.Instantiate(prefab);
			prefabOf[obj] = prefab;
			obj.gameObject.SetActive(false);
			pool.Push(obj);
		}
	}

	public static T Spawn<T>(this T prefab) where T : Component
	{
		Stack<Component> pool = PoolOf(prefab);
		while (pool.Count > 0)
		{
			Component obj = pool.Pop();
			if (obj != null)
			{
				obj.transform.localPosition = prefab.transform.localPosition;
				obj.transform.localScale = prefab.transform.localScale;
				obj.gameObject.SetActive(true);
				return (T)obj;
			}
			prefabOf.Remove(obj);
		}
		T copy = (T)Object.Instantiate(prefab);
		prefabOf[copy] = prefab;
		copy.gameObject.SetActive(true);
		return copy;
	}

	public static void Recycle<T>(this T obj) where T : Component
	{
		Component prefab;
		if (prefabOf.TryGetValue(obj, out prefab))
		{
			obj.gameObject.SetActive(false);
			PoolOf(prefab).Push(obj);
		}
		else
		{
			Object.Destroy(obj.gameObject);
		}
	}

	private static Stack<Component> PoolOf(Component prefab)
	{
		Stack<Component> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new Stack<Component>();
			pools[prefab] = pool;
		}
		return pool;
	}
}
