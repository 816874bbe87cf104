// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !destroyed)
				{
					Engine.Refresh(mb);
				}
			}
		}
	}
}
