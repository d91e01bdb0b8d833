// Stand-in for Unity's UnityEngine.EventSystems (not the engine): selection and the UI event handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

	public partial class BaseEventData { }

	public partial class PointerEventData : BaseEventData
	{
		public enum InputButton { Right = 1 }

		public InputButton button;
	}

	/// <summary>The last enabled event system is current; it holds the selected object and tells it it is selected.</summary>
	public partial class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current
		{
			// Unity returns the first enabled event system instead of the last.
			get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		private void OnEnable() { systems.Add(this); }
		private void OnDisable() { systems.Remove(this); }

		public void SetSelectedGameObject(GameObject selected)
		{
			if (selected == currentSelectedGameObject) return;
			// The previous selection gets no OnDeselect here, which Unity sends before OnSelect.
			currentSelectedGameObject = selected;
			if (selected == null) return;
			BaseEventData data = new BaseEventData();
			foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>()) handler.OnSelect(data);
		}
	}

	public partial class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnPointerClick(PointerEventData eventData) { }
	}
}
