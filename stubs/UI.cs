// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): the values and
// callbacks the game's scripts use, with nothing drawn; not Unity itself.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase {
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();
		/// <summary>
		/// Only listeners added through AddListener run in this stub; Unity's UnityEvent also
		/// invokes the persistent listeners set in the Inspector.
		/// </summary>
		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI {
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic { }

	public class Button : UIBehaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : UIBehaviour {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1, current;

		public float minValue { get => min; set { min = value; Set(current); } }
		public float maxValue { get => max; set { max = value; Set(current); } }
		public float value { get => current; set => Set(value); }

		/// Clamps to the range; onValueChanged fires only when the value changes.
		void Set(float v) {
			v = Mathf.Clamp(v, min, max);
			if (v == current) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}
}
