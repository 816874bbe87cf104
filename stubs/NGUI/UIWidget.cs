// Stand-in for NGUI's UIWidget: the base of the sprites, labels and textures the game sizes, colours and orders.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center,
		Left
	}

	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		transform.localScale = Vector3.one;
	}
}
