// Stand-in for Unity's engine API (not the engine): the object model's base, Unity-style null, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextInstanceId;
		int instanceId = ++nextInstanceId;
		string m_Name = "";

		// Set once the engine has really destroyed the object; from then on it compares equal to null.
		internal bool destroyed;

		public HideFlags hideFlags;

		public string name
		{
			get => this is Component c && c.gameObject is object ? c.gameObject.m_Name : m_Name;
			set { if (this is Component c && c.gameObject is object) c.gameObject.m_Name = value; else m_Name = value; }
		}

		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => o is null || o.destroyed;

		public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !IsNull(exists);

		public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Instantiate(original, null, false);
		static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			Transform source = SourceTransform(original);
			return source == null ? Clone(original, null, null, null)
				: parent == null || instantiateInWorldSpace ? Clone(original, parent, source.position, source.rotation)
				: Clone(original, parent, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

		static Transform SourceTransform(Object o) => o is GameObject g ? g.transform : o is Component c ? c.transform : null;

		// A GameObject (or a component, standing for its GameObject) is copied with its children and components,
		// their serialized fields copied and references inside the copy pointed at the copy; then the copy wakes.
		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Transform source = SourceTransform(original);
			if (source == null)
				return CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source.gameObject, map);
			root.name = source.gameObject.name + "(Clone)";
			Transform t = root.transform;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if (parent != null)
				t.SetParent(parent, false);
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value.normalized;
			}
			foreach (var pair in map)
				if (pair.Key is Component from)
				{
					// The copy is read back through the serializer, which leaves no serialized string, list, array or class null.
					SerializedFields.Copy(from, pair.Value, map);
					SerializedFields.FillNulls(pair.Value, 0);
				}
				else if (pair.Value is GameObject g)
					g.building = false;
			root.RefreshActive();
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform.GetType(), false) { building = true };
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
					map[c] = copy.AddComponentUnwoken(c.GetType());
			foreach (Transform child in source.transform)
			{
				Transform childCopy = CopyTree(child.gameObject, map).transform;
				childCopy.SetParent(copy.transform, false);
				childCopy.localPosition = child.localPosition;
				childCopy.localRotation = child.localRotation;
				childCopy.localScale = child.localScale;
			}
			return copy;
		}

		static Object CloneAsset(Object original)
		{
			Object copy;
			if (original is ScriptableObject)
			{
				copy = ScriptableObject.CreateInstance(original.GetType());
				SerializedFields.Copy(original, copy, new Dictionary<Object, Object>());
			}
			else
			{
				copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextInstanceId;
			}
			copy.m_Name = original.m_Name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				EngineLoop.QueueDestroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				obj.EngineDestroy();
		}

		/// <summary>
		/// The allowDestroyingAssets argument is ignored here, unlike Unity, which refuses to
		/// destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		internal virtual void EngineDestroy()
		{
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go))
				return;
			if (go.transform.parent != null)
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else
				go.sceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
		}

		// Components on active GameObjects, in creation order.
		static IEnumerable<Component> LiveComponents(Type type) =>
			EngineLoop.gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));

		/// <summary>
		/// Only components on active GameObjects are searched, so asking for GameObject finds
		/// nothing here, unlike Unity, which also returns active GameObjects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object => (T)(Object)LiveComponents(typeof(T)).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => LiveComponents(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			Component[] found = LiveComponents(type).ToArray();
			var result = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return result;
		}
	}
}
