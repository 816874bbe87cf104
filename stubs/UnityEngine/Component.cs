// Stand-in for UnityEngine.Component: a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value)
		{
			owner.SendMessage(methodName, value);
		}
	}
}
