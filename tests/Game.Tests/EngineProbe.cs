using System.Collections;
using UnityEngine;

namespace Game.Tests
{
	public class EngineProbe : MonoBehaviour
	{
		public GameObject inner;
		public Transform outer;
		public int value;
		public static int destroyedCount;
		public bool awoken;
		public string log = "";

		void Awake()
		{
			awoken = true;
		}

		void OnDestroy()
		{
			destroyedCount++;
		}

		void Reposition()
		{
			log += "()";
		}

		void Reposition(float delay)
		{
			log += "(float)";
		}

		void OnDrag(Vector2 delta)
		{
			log += "drag" + delta.x;
		}

		public IEnumerator Waiter()
		{
			log += "start;";
			yield return new WaitForSeconds(1f);
			log += "done;";
		}
	}
}
