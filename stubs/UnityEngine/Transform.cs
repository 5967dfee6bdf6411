// Stand-in for the Unity engine's Transform: hierarchy, local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentT;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = go.activeInHierarchy;
				SetParentRaw(value);
				localPosition = value == null ? p : value.InverseTransformPoint(p);
				localRotation = value == null ? r : Quaternion.Inverse(value.rotation) * r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (!go.InScene) return;
				if (!was && go.activeInHierarchy) Engine.Activate(go);
				else if (was && !go.activeInHierarchy) Engine.Deactivate(go);
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal void SetParentRaw(Transform p)
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.objName == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentT == null ? local : parentT.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 q = (parentT == null ? w : parentT.InverseTransformPoint(w)) - localPosition;
			q = Quaternion.Inverse(localRotation) * q;
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		/// <summary>
		/// Multiplies local scales along the chain without regard to rotation; Unity derives
		/// lossyScale from the world matrix, so the two differ under rotated non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	}
}
