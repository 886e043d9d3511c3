// Stand-in for the engine's UI (Text, Image, Button, Toggle, ToggleGroup, ScrollRect, InputField),
// its events (UnityEvent) and the event system's EventTrigger: the controls keep their state and
// call their listeners when the host's user clicks them or sends pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy();
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToList()) a(); }
		internal override UnityEventBase Copy()
		{
			UnityEvent e = (UnityEvent)MemberwiseClone();
			e.calls = calls.ToList();
			return e;
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToList()) a(arg0); }
		internal override UnityEventBase Copy()
		{
			UnityEvent<T0> e = (UnityEvent<T0>)MemberwiseClone();
			e.calls = calls.ToList();
			return e;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		public float lineSpacing = 1;
	}

	public class Image : Graphic { }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		[SerializeField] bool on;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (value && group != null) group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		// A click: in a group that may not be switched off, a toggle that is on stays on.
		public void Click()
		{
			if (on && group != null && !group.allowSwitchOff) return;
			isOn = !on;
		}
	}

	public class ToggleGroup : Behaviour
	{
		public bool allowSwitchOff;
		IEnumerable<Toggle> Toggles() { return Engine.SceneComponents(true).OfType<Toggle>().Where(t => t.group == this); }
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in Toggles().Where(t => t != toggle && t.isOn).ToList()) t.isOn = false;
		}
		public void SetAllTogglesOff()
		{
			foreach (Toggle t in Toggles().ToList()) t.isOn = false;
		}
	}

	public class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition = 1, horizontalNormalizedPosition;
	}

	public class InputField : Selectable
	{
		public string text = "";
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

	public class BaseEventData { }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		/// <summary>
		/// Add, Handles and Send are not part of Unity's EventTrigger, whose entries only the event
		/// system fires; in this stub a caller can register entries and fire them directly, and
		/// each callback gets a fresh, empty BaseEventData.
		/// </summary>
		public void Add(EventTriggerType type, UnityAction call)
		{
			Entry e = new Entry { eventID = type };
			e.callback.AddListener(_ => call());
			triggers.Add(e);
		}

		public bool Handles(EventTriggerType type) { return triggers.Any(t => t.eventID == type); }

		public void Send(EventTriggerType type)
		{
			foreach (Entry e in triggers.Where(t => t.eventID == type).ToList()) e.callback.Invoke(new BaseEventData());
		}
	}
}
