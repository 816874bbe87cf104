using UnityEngine;
using System.Collections;

/// <summary>
/// One of the four flames of a star bomb, flying to the board's edge (pooled).
/// </summary>
public class StarBombPartManager : MonoBehaviour
{
	public void GoToPoint(Vector3 position)
	{
		Hashtable args = new Hashtable();
		args.Add("position", position);
		args.Add("islocal", true);
		args.Add("time", 0.4f);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("oncomplete", "PointReached");
		args.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, args);
	}

	private void PointReached()
	{
		this.Recycle();
	}
}
