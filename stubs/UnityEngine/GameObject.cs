// Stand-in for Unity's engine API (not the engine): GameObjects, their components and active state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		// Active-in-hierarchy as last announced to the components (OnEnable/OnDisable sent accordingly).
		bool activeCached;
		// A copy being built by Instantiate: no messages until it is complete.
		internal bool building;
		internal int sceneHandle;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeCached;
		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, typeof(Transform), true) { }

		// The engine's own constructor: a copy under construction stays asleep until RefreshActive.
		internal GameObject(string name, Type transformType, bool awake)
		{
			this.name = name;
			AddComponentUnwoken(transformType);
			sceneHandle = SceneManagement.SceneManager.ActiveHandle;
			activeCached = awake;
			EngineLoop.gameObjects.Add(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!req.required.IsAbstract && GetComponent(req.required) == null)
					AddComponent(req.required);
			Component c = AddComponentUnwoken(componentType);
			if (activeCached)
				c.EngineActivate();
			return c;
		}

		internal Component AddComponentUnwoken(Type componentType)
		{
			// A component added at run time in a player is not deserialized: its custom-class fields keep the constructor's nulls.
			var c = (Component)Activator.CreateInstance(componentType);
			c.gameObject = this;
			if (c is Transform t && components.Count > 0)
				transform.ReplaceWith(t);
			else
				components.Add(c);
			if (c is MonoBehaviour m)
				EngineLoop.behaviours.Add(m);
			return c;
		}

		internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeCached && t.gameObject.GetComponent<T>() is T found)
					return found;
			return default;
		}

		// This object and its descendants, depth first; inactive ones (and so their children) only if asked.
		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeCached)
				yield break;
			yield return this;
			foreach (Transform child in transform)
				foreach (GameObject g in child.gameObject.Tree(includeInactive))
					yield return g;
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (activeSelf == value)
				return;
			activeSelf = value;
			RefreshActive();
		}

		// Recomputes active-in-hierarchy after SetActive or a parent change for the whole hierarchy below, then sends the
		// messages that follow from it, parents first, as Unity does.
		internal void RefreshActive()
		{
			var changed = new List<(GameObject, bool)>();
			Recompute(changed);
			foreach ((GameObject g, bool now) in changed)
				foreach (Component c in g.components.ToArray())
				{
					if (g.activeCached != now || c.destroyed)
						break;
					if (now) c.EngineActivate(); else c.EngineDeactivate();
				}
		}

		void Recompute(List<(GameObject, bool)> changed)
		{
			if (building)
				return;
			Transform parent = transform.parent;
			bool now = activeSelf && (parent == null || parent.gameObject.activeCached) && !destroyed;
			if (now == activeCached)
				return;
			activeCached = now;
			changed.Add((this, now));
			foreach (Transform child in transform)
				child.gameObject.Recompute(changed);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (path.Length == 0)
				return null;
			foreach (GameObject g in EngineLoop.gameObjects)
			{
				if (g.destroyed || !g.activeCached || g.name != path[path.Length - 1])
					continue;
				Transform t = g.transform;
				int i = path.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.parent == null))
					return g;
			}
			return null;
		}

		// Destroys the children first, then this object's components (OnDisable, OnDestroy), then unhooks it from its parent.
		internal override void EngineDestroy()
		{
			if (destroyed)
				return;
			foreach (Transform child in transform)
				child.gameObject.EngineDestroy();
			bool wasActive = activeCached;
			activeCached = false;
			foreach (Component c in components.ToArray())
				c.EngineDestroyComponent(wasActive);
			transform.DetachFromParent();
			destroyed = true;
		}
	}
}
