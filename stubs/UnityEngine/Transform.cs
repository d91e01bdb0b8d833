// Stand-in for Unity's engine API (not the engine): transforms — the parent/child hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => m_Parent; set => SetParent(value, true); }

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsChildOf(this)))
			{
				Debug.LogError("Cannot make a transform a child of itself or of its own children.");
				return;
			}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_Parent != null)
				m_Parent.children.Remove(this);
			m_Parent = p;
			// Clearing the parent here moves the object to the active scene, whereas Unity keeps
			// an unparented object in the scene it already belonged to.
			if (p != null)
			{
				p.children.Add(this);
				gameObject.sceneHandle = p.gameObject.sceneHandle;
			}
			else
				gameObject.sceneHandle = SceneManagement.SceneManager.ActiveHandle;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			gameObject.RefreshActive();
		}

		internal void DetachFromParent()
		{
			m_Parent?.children.Remove(this);
			m_Parent = null;
		}

		// Puts a transform of another kind (e.g. RectTransform) in this one's place in the hierarchy.
		internal void ReplaceWith(Transform t)
		{
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = localScale;
			t.m_Parent = m_Parent;
			if (m_Parent != null)
				m_Parent.children[m_Parent.children.IndexOf(this)] = t;
			t.children.AddRange(children);
			foreach (Transform c in children)
				c.m_Parent = t;
			children.Clear();
			m_Parent = null;
			gameObject.components[0] = t;
			destroyed = true;
		}

		public Vector3 position
		{
			get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
			set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
			set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		/// <summary>
		/// Component-wise product of the scales, ignoring rotation, unlike Unity, whose lossyScale
		/// also accounts for rotated, non-uniformly scaled parents.
		/// </summary>
		public Vector3 lossyScale => m_Parent == null ? localScale : Multiply(m_Parent.lossyScale, localScale);

		static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Multiply(localScale, p);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (local - localPosition), localScale);
		}

		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
		public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v + position) - InverseTransformPoint(position);

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = localRotation * q;
			else
				rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero)
				rotation = Quaternion.LookRotation(d, worldUp);
		}

		// A direct child by name, or a path of names separated by '/'.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == p)
					return true;
			return false;
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, while Unity reorders the root objects of its
			// scene.
			if (m_Parent == null)
				return;
			List<Transform> list = m_Parent.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		/// <summary>
		/// Enumerates a copy of the children, so changes made while iterating are not seen, unlike
		/// Unity's enumerator, which reads the live child list.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
