// Stand-in for UnityEngine.HideInInspector: marks a public field a scene never fills.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
