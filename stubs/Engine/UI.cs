// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events). Setting a value,
// text or isOn from code fires onValueChanged when it changes, as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);

		public void Invoke()
		{
			foreach (var call in calls.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => calls.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (var call in calls.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public float fillAmount { get; set; } = 1;
		public bool fillClockwise { get; set; } = true;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		/// <summary>Stores the value and fires the event, only when the value changes.</summary>
		internal static void Change<T>(ref T current, T value, UnityEvent<T> changed)
		{
			if (EqualityComparer<T>.Default.Equals(value, current))
				return;
			current = value;
			changed.Invoke(current);
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}

	public class Slider : Selectable
	{
		float min, max = 1, current;

		public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

		public float minValue
		{
			get => min;
			set { min = value; current = Mathf.Clamp(current, min, max); }
		}

		public float maxValue
		{
			get => max;
			set { max = value; current = Mathf.Clamp(current, min, max); }
		}

		/// <summary>Clamped to the range.</summary>
		public float value
		{
			get => current;
			set => Change(ref current, Mathf.Clamp(value, min, max), onValueChanged);
		}
	}

	public class InputField : Selectable
	{
		string current = "";

		public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
		public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
		public bool isFocused { get; private set; }

		/// <summary>Longer text is cut to this length; 0 sets no limit.</summary>
		public int characterLimit { get; set; }

		public string text
		{
			get => current;
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit)
					value = value.Substring(0, characterLimit);
				Change(ref current, value, onValueChanged);
			}
		}

		/// <summary>
		/// Here focus comes at once and regardless of interactable. Unity's InputField skips the
		/// call when the field is not interactable, and otherwise only marks itself to activate on
		/// its next update, so isFocused turns true a frame later.
		/// </summary>
		public void ActivateInputField() => isFocused = true;

		/// <summary>Ends the edit: the focus goes and onEndEdit fires.</summary>
		public void DeactivateInputField()
		{
			isFocused = false;
			onEndEdit.Invoke(current);
		}
	}

	public class Dropdown : Selectable
	{
		int current;

		public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

		public int value
		{
			get => current;
			set => Change(ref current, value, onValueChanged);
		}
	}

	public class Toggle : Selectable
	{
		bool on;

		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

		public bool isOn
		{
			get => on;
			set => Change(ref on, value, onValueChanged);
		}
	}
}
