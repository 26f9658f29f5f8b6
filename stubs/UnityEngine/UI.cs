// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: components that keep their values and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A call set in the inspector: target and method name, copied with the object.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasBoolArgument, boolArgument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal int PersistentCount => m_PersistentCalls.Count;
		protected void InvokePersistent(object[] args)
		{
			object[] eventArgs = args;
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (!Object.IsAlive(call.target)) continue;
				args = call.hasBoolArgument ? new object[] { call.boolArgument } : eventArgs;
				MethodInfo mi = null;
				for (Type t = call.target.GetType(); t != null && mi == null; t = t.BaseType)
					mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length <= args.Length);
				if (mi == null) { Debug.LogError("Missing method " + call.methodName + " on " + call.target); continue; }
				try { mi.Invoke(call.target, args.Take(mi.GetParameters().Length).ToArray()); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
		internal void AddPersistent(Delegate d, bool? boolArgument = null)
		{
			m_PersistentCalls.Add(new PersistentCall { target = (Object)d.Target, methodName = d.Method.Name, hasBoolArgument = boolArgument.HasValue, boolArgument = boolArgument ?? false });
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] UnityAction m_calls;
		public void AddListener(UnityAction call) { m_calls += call; }
		public void RemoveListener(UnityAction call) { m_calls -= call; }
		public void RemoveAllListeners() { m_calls = null; }
		public void Invoke() { InvokePersistent(new object[0]); m_calls?.Invoke(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] UnityAction<T0> m_calls;
		public void AddListener(UnityAction<T0> call) { m_calls += call; }
		public void RemoveListener(UnityAction<T0> call) { m_calls -= call; }
		public void RemoveAllListeners() { m_calls = null; }
		public void Invoke(T0 arg) { InvokePersistent(new object[] { arg }); m_calls?.Invoke(arg); }
	}

	/// <summary>As the Unity editor's UnityEventTools: wires a call that is kept when the object is copied.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent e, UnityAction call) { e.AddPersistent(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> e, UnityAction<T0> call) { e.AddPersistent(call); }
		public static void AddVoidPersistentListener(UnityEventBase e, UnityAction call) { e.AddPersistent(call); }
		public static void AddBoolPersistentListener(UnityEventBase e, UnityAction<bool> call, bool argument) { e.AddPersistent(call, argument); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current => FindObjectOfType<EventSystem>();
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerUp = 3 }

	/// <summary>Calls the entries set in the inspector for the pointer events that the event system raises on its object.</summary>
	public class EventTrigger : MonoBehaviour
	{
		[Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		[Serializable] public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		[SerializeField] List<Entry> m_Delegates = new List<Entry>();
		public List<Entry> triggers => m_Delegates;

		void Execute(EventTriggerType id, BaseEventData eventData) { foreach (Entry e in m_Delegates.Where(e => e.eventID == id)) e.callback.Invoke(eventData); }
		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		/// <summary>
		/// Empty here, while Unity rebuilds the layouts of its canvases.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Component
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>
		/// Unity also blocks interaction when a parent CanvasGroup has interactable off; here only
		/// the control's own flag and active state count.
		/// </summary>
		public bool IsInteractable() => m_Interactable && isActiveAndEnabled;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		/// <summary>A click by the player: only an active, interactable button answers.</summary>
		public bool Press()
		{
			if (!IsInteractable()) return false;
			m_OnClick.Invoke();
			return true;
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				m_OnValueChanged.Invoke(value);
			}
		}
		/// <summary>A click by the player.</summary>
		public bool Press() { if (!IsInteractable()) return false; isOn = !isOn; return true; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		/// <summary>
		/// Unlike Unity's Slider, changing the range here neither re-clamps value nor raises
		/// onValueChanged; an out-of-range value stays until value is set again.
		/// </summary>
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public string text { get { return m_Text; } set { m_Text = value; } }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] Text m_CaptionText;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public int value
		{
			get { return m_Value; }
			set
			{
				int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				m_OnValueChanged.Invoke(v);
			}
		}
		public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
		public void RefreshShownValue()
		{
			if (m_CaptionText != null) m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
		}
	}

}
