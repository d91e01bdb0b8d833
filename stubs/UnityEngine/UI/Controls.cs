// Stand-in for Unity's UnityEngine.UI (not the engine): the controls, which hold their values; their events really invoke their listeners.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
	}

	public partial struct Navigation
	{
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;
	}

	public partial class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors;
		public Navigation navigation;
		public Image image;

		/// <summary>
		/// Only the interactable flag counts here; Unity's Selectable also checks any enclosing
		/// CanvasGroup.
		/// </summary>
		public virtual bool IsInteractable() { return interactable; }

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public partial class Button : Selectable
	{
		public partial class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public partial class Toggle : Selectable
	{
		public partial class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		private bool _isOn;

		public bool isOn
		{
			get { return _isOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		private void Set(bool value, bool notify)
		{
			if (_isOn == value) return;
			_isOn = value;
			if (notify) onValueChanged.Invoke(value);
		}
	}

	public partial class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
	}

	public partial class Slider : Selectable
	{
		public float minValue = 0f;
		public float maxValue = 1f;
		private float _value;

		public float value
		{
			get { return _value; }
			// Setting only clamps; Unity's Slider also rounds when wholeNumbers is set and invokes
			// onValueChanged on a change.
			set { _value = Mathf.Clamp(value, minValue, maxValue); }
		}
	}

	public partial class Scrollbar : Selectable
	{
		public RectTransform handleRect;
		public float size = 0.2f;
		public int numberOfSteps;
		private float _value;

		public float value
		{
			get { return _value; }
			// No event is raised here, unlike Unity's Scrollbar, which invokes onValueChanged.
			set { SetValueWithoutNotify(value); }
		}

		public void SetValueWithoutNotify(float input)
		{
			float v = Mathf.Clamp01(input);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			_value = v;
		}
	}

	public partial class ScrollRect : UIBehaviour
	{
		public Scrollbar verticalScrollbar;
	}

	public partial class InputField : Selectable
	{
		private string _text = "";

		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}
	}

	public partial class Dropdown : Selectable
	{
		public partial class OptionData
		{
			public string text;

			public OptionData(string text) { this.text = text; }
		}

		private readonly List<OptionData> options = new List<OptionData>();
		private int _value;

		public int value
		{
			get { return _value; }
			set { _value = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0)); }
		}

		public void AddOptions(List<OptionData> newOptions) { options.AddRange(newOptions); }

		public void ClearOptions()
		{
			options.Clear();
			_value = 0;
		}
	}
}
