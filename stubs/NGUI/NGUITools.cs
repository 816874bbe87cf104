// Stand-in for NGUI's NGUITools: showing and hiding objects, adding children and widgets.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Attach(parent, go.transform);
		return go;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		GameObject child = new GameObject();
		Attach(go, child.transform);
		return child.AddComponent<T>();
	}

	public static void MakePixelPerfect(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
		{
			w.MakePixelPerfect();
			return;
		}
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	private static void Attach(GameObject parent, Transform t)
	{
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}
}
