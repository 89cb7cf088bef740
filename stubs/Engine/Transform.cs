// Stand-in for Unity's Transform and RectTransform (not Unity itself). World position is the parent's
// world position plus the parent's lossy scale times the local position; parents' rotation is not
// applied. Every game object carries a RectTransform, whose anchored position is its local x, y.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Quaternion rotation
		{
			get { return parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation; }
			set { m_LocalRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale); } }
		public Vector3 position
		{
			get { return parentT == null ? m_LocalPosition : parentT.position + Vector3.Scale(parentT.lossyScale, m_LocalPosition); }
			set { m_LocalPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale); }
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		/// <summary>
		/// A root transform gives 0 here, while Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				m_LocalScale = p == null ? scale : Divide(scale, p.lossyScale);
				rotation = rot;
			}
			World.Reparented(gameObject);
		}

		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Divide(p - position, lossyScale); }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public class RectTransform : Transform
	{
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
		[SerializeField] Vector2 m_OffsetMax;
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		/// <summary>
		/// A plain field here, so setting it leaves sizeDelta and the position as they are; in
		/// Unity, offsetMax is derived from them and changes them.
		/// </summary>
		public Vector2 offsetMax { get { return m_OffsetMax; } set { m_OffsetMax = value; } }
		/// <summary>
		/// Always centred on the object, as for Unity's default pivot of (0.5, 0.5); Unity also
		/// takes the pivot into account.
		/// </summary>
		public Rect rect { get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
