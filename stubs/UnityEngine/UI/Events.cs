// Stand-in for Unity's UnityEngine.Events (not the engine): events with real listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public partial class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		/// <summary>
		/// No persistent listeners here; Unity's Invoke also calls those set in the Inspector.
		/// </summary>
		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	public partial class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}
