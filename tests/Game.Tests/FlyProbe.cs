using System.Collections;
using UnityEngine;

namespace Game.Tests
{
	// Flies up like the game's pooled score labels and coin icons: an iTween move whose private
	// oncomplete method gets a GameObject and returns this object to its pool.
	public class FlyProbe : MonoBehaviour
	{
		public GameObject finishedWith;

		public void Fly(float time)
		{
			Hashtable args = new Hashtable();
			args.Add("position", transform.localPosition + new Vector3(0f, 150f, 0f));
			args.Add("islocal", true);
			args.Add("time", time);
			args.Add("easetype", iTween.EaseType.linear);
			args.Add("oncomplete", "MoveFinished");
			args.Add("oncompletetarget", gameObject);
			args.Add("oncompleteparams", gameObject);
			iTween.MoveTo(gameObject, args);
		}

		private void MoveFinished(GameObject go)
		{
			finishedWith = go;
			this.Recycle<FlyProbe>();
		}
	}
}
