// Stand-in for Unity's Transform and RectTransform: the hierarchy with local and world pose, point and direction
// conversions, matrices, and the rectangle layout of UI objects (screen-space canvases, pixels, origin bottom left).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Quaternion.Normalize(value); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			get { return parentInternal == null ? localPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation; }
			set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 lossyScale
		{
			get { return parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
				return parentInternal == null ? local : parentInternal.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		/// <summary>Turns about an axis of its own.</summary>
		public void Rotate(Vector3 axis, float angle) { localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target, Vector3 worldUp) { rotation = Quaternion.LookRotation(target.position - position, worldUp); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentInternal) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				gameObject.scene = newParent.gameObject.scene;
			}
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
			bool now = gameObject.activeInHierarchy;
			if (was != now) Engine.activationChanged(gameObject, now);
		}

		/// <summary>A direct child by name (or a path "a/b" below this), inactive children included.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.gameObject.name == part) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal virtual void copyPose(Transform source)
		{
			m_LocalPosition = source.m_LocalPosition;
			m_LocalRotation = source.m_LocalRotation;
			m_LocalScale = source.m_LocalScale;
		}
	}

	/// <summary>
	/// Declares only three of Unity's values.
	/// </summary>
	public enum DrivenTransformProperties { None = 0, AnchoredPosition3D = 14, SizeDelta = 12288 }

	public struct DrivenRectTransformTracker
	{
		/// <summary>
		/// Both do nothing in this stub, while in Unity the tracker records which RectTransform
		/// properties a driver controls and Clear releases them.
		/// </summary>
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}

	/// <summary>
	/// A UI rectangle placed by anchors in its parent's rectangle. A RectTransform without a RectTransform parent
	/// is a canvas root: its rectangle is its sizeDelta around its position.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		float m_Z;

		RectTransform parentRect { get { return parentInternal as RectTransform; } }

		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				RectTransform p = parentRect;
				if (p != null)
				{
					Rect pr = p.rect;
					size += new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y));
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public override Vector3 localPosition
		{
			get
			{
				RectTransform p = parentRect;
				if (p == null) return m_LocalPosition;
				Rect pr = p.rect, r = rect;
				float ax = Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), ay = Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y);
				return new Vector3(pr.x + pr.width * ax + anchoredPosition.x, pr.y + pr.height * ay + anchoredPosition.y, m_Z);
			}
			set
			{
				RectTransform p = parentRect;
				if (p == null) { m_LocalPosition = value; return; }
				Vector3 now = localPosition;
				anchoredPosition += new Vector2(value.x - now.x, value.y - now.y);
				m_Z = value.z;
			}
		}

		internal override void copyPose(Transform source)
		{
			base.copyPose(source);
			if (source is RectTransform r)
			{
				anchorMin = r.anchorMin; anchorMax = r.anchorMax; anchoredPosition = r.anchoredPosition;
				sizeDelta = r.sizeDelta; pivot = r.pivot; m_Z = r.m_Z;
			}
		}

		/// <summary>The rectangle in screen pixels.</summary>
		internal Rect screenRect()
		{
			Rect r = rect;
			Vector3 a = TransformPoint(new Vector3(r.x, r.y, 0f)), b = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}
	}

	public sealed class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>
		/// The camera argument is ignored and the result is always true. Unity casts a ray through
		/// the camera, with none for an overlay canvas, and returns false when the rectangle's
		/// plane is not hit. Here the screen point is taken as a world point at the rectangle's
		/// depth and mapped into its local space.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}
}
