// Stand-in for Unity's engine API (not the engine): components and behaviours attached to GameObjects.

namespace UnityEngine
{
	public partial class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;

		/// <summary>
		/// Any string is stored. Unity throws when the tag is not defined in the project's tag
		/// list.
		/// </summary>
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

		// The GameObject became active in the hierarchy / stopped being so.
		internal virtual void EngineActivate() { }
		internal virtual void EngineDeactivate() { }
		// Final teardown: OnDisable (if it was running) and OnDestroy.
		internal virtual void EngineDestroyComponent(bool wasActive) => destroyed = true;

		internal override void EngineDestroy()
		{
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			gameObject.components.Remove(this);
			EngineDestroyComponent(gameObject.activeInHierarchy);
		}
	}

	public partial class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy)
					EngineEnabledChanged();
			}
		}

		public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;

		internal virtual void EngineEnabledChanged() { }
	}
}
