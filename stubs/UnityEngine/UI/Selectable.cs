// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, Scrollbar and InputField (Unity UI):
// their values and events. A tap is the start calling onClick.Invoke() or setting isOn/value/text.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool _isOn = true;

		// A change of state tells the listeners.
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn != value)
				{
					_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] private float _value;

		// Kept within minValue..maxValue; a change tells the listeners.
		public float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (_value != v)
				{
					_value = v;
					onValueChanged.Invoke(v);
				}
			}
		}
	}

	public class Scrollbar : Selectable
	{
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public int characterLimit;
		[SerializeField] private string _text = "";

		// The pre-5.3 name of onValueChanged.
		public OnChangeEvent onValueChange
		{
			get { return onValueChanged; }
		}

		// Cut to characterLimit (when above 0); a change tells the listeners.
		public string text
		{
			get { return _text; }
			set
			{
				string t = value ?? "";
				if (characterLimit > 0 && t.Length > characterLimit)
				{
					t = t.Substring(0, characterLimit);
				}
				if (_text != t)
				{
					_text = t;
					onValueChanged.Invoke(t);
				}
			}
		}
	}
}
