// Stand-in for UnityEngine.Transform: the hierarchy and the local/world pose.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentTransform;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform == value)
				{
					return;
				}
				for (Transform t = value; t != null; t = t.parentTransform)
				{
					if (t == this)
					{
						return;
					}
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = WorldRotation;
				Vector3 worldScale = WorldScale;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				localRotation = Quaternion.Inverse(ParentRotation) * worldRotation;
				localScale = Vector3.Divide(worldScale, ParentScale);
				position = worldPosition;
				if (wasActive != gameObject.activeInHierarchy)
				{
					Engine.RefreshTree(gameObject);
				}
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		internal Quaternion WorldRotation
		{
			get { return ParentRotation * localRotation; }
		}

		internal Vector3 WorldScale
		{
			get { return Vector3.Scale(ParentScale, localScale); }
		}

		private Quaternion ParentRotation
		{
			get { return parentTransform == null ? Quaternion.identity : parentTransform.WorldRotation; }
		}

		private Vector3 ParentScale
		{
			get { return parentTransform == null ? Vector3.one : parentTransform.WorldScale; }
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Vector3.Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
	}
}
