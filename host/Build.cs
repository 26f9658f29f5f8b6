// Helpers for the scene builders: objects, components with their inspector fields, UI controls and assets.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class Build
	{
		/// <summary>A GameObject under a parent; inactive when active is false.</summary>
		public static GameObject Go(string name, Transform parent = null, bool active = true, bool ui = false)
		{
			// A UI object gets its RectTransform at creation, replacing the plain Transform, so
			// that anchors and anchored positions can be set on it later.
			var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			// Passing false keeps the local position, rotation and scale, so the new object sits
			// at the parent's origin and not where it was in the world.
			if (parent != null) go.transform.SetParent(parent, false);
			// The object is switched off only after it is parented, and before any component is
			// added.
			if (!active) go.SetActive(false);
			return go;
		}

		public static GameObject Ui(string name, Transform parent, bool active = true) => Go(name, parent, active, true);

		public static GameObject At(this GameObject go, float x, float y, float z = 0f)
		{
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		/// <summary>Adds a component and sets its inspector fields, private ones too.</summary>
		public static T Add<T>(this GameObject go, params (string field, object value)[] fields) where T : Component
		{
			T c = go.AddComponent<T>();
			// Pairs are applied in the order given, after the component exists, so a later pair
			// with the same name overwrites an earlier one.
			foreach (var f in fields) c.Set(f.field, f.value);
			return c;
		}

		/// <summary>Sets a field or property by name, as the inspector does.</summary>
		public static T Set<T>(this T obj, string name, object value)
		{
			// The search starts at the runtime type and walks down to its bases; DeclaredOnly
			// makes each class report only its own members, which is how private fields of base
			// classes are reached.
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, flags);
				// Within one class a field wins over a property of the same name, and the most
				// derived class that has either wins over its bases.
				if (f != null) { f.SetValue(obj, value); return obj; }
				PropertyInfo p = t.GetProperty(name, flags);
				// A property without a setter is passed over, and the search goes on into the base
				// class.
				if (p != null && p.CanWrite) { p.SetValue(obj, value); return obj; }
			}
			// Reached only when no class in the chain has a writable member of that name.
			throw new MissingMemberException(obj.GetType().Name, name);
		}

		public static object Get(this object obj, string name)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, flags);
				if (f != null) return f.GetValue(obj);
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null) return p.GetValue(obj);
			}
			throw new MissingMemberException(obj.GetType().Name, name);
		}

		public static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
		{
			T a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			foreach (var f in fields) a.Set(f.field, f.value);
			return a;
		}

		public static Text Label(string name, Transform parent, string text = "")
		{
			return Ui(name, parent).Add<Text>(("text", text));
		}

		/// <summary>A button whose click calls the given methods, wired as in the inspector.</summary>
		public static Button Button(string name, Transform parent, params UnityAction[] onClick)
		{
			// Add<Image> returns the Image, so .gameObject gets back to the same object to put the
			// Button beside it.
			Button b = Ui(name, parent).Add<Image>().gameObject.Add<Button>();
			// Listeners are persistent, as if saved in the inspector, and are added in the order
			// given.
			foreach (UnityAction a in onClick) UnityEventTools.AddPersistentListener(b.onClick, a);
			return b;
		}

		/// <summary>An event trigger entry, as set in the inspector: the pointer event calls the given methods.</summary>
		public static void Trigger(this GameObject go, EventTriggerType id, params UnityAction[] calls)
		{
			// Each call makes a new entry, so calling this twice for one event id leaves two
			// entries that both fire.
			var entry = new EventTrigger.Entry { eventID = id };
			foreach (UnityAction a in calls) UnityEventTools.AddVoidPersistentListener(entry.callback, a);
			(go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>()).triggers.Add(entry);
		}

		/// <summary>The pointer entering and leaving the object calls the given methods.</summary>
		public static void HoverTrigger(this GameObject go, UnityAction onHover, UnityAction onReleaseHover)
		{
			go.Trigger(EventTriggerType.PointerEnter, onHover);
			go.Trigger(EventTriggerType.PointerExit, onReleaseHover);
		}

		public static Toggle Toggle(string name, Transform parent, bool isOn, params UnityAction<bool>[] onChange)
		{
			Toggle t = Ui(name, parent).Add<Toggle>();
			// isOn is set before the listeners are added, so this first value does not call them.
			t.isOn = isOn;
			foreach (UnityAction<bool> a in onChange) UnityEventTools.AddPersistentListener(t.onValueChanged, a);
			return t;
		}

		public static Slider Slider(string name, Transform parent, float min, float max, float value)
		{
			Slider s = Ui(name, parent).Add<Slider>(("minValue", min), ("maxValue", max));
			// The value is set after the range: with min 0, max 100 and value 50, setting it first
			// would clamp it to the default maximum 1.
			s.value = value;
			return s;
		}

		public static Dropdown Dropdown(string name, Transform parent)
		{
			GameObject go = Ui(name, parent);
			// The child text becomes captionText, which the dropdown fills with the selected
			// option's text.
			Text caption = Label("Label", go.transform);
			return go.Add<Dropdown>(("captionText", caption));
		}

		public static Canvas Canvas(string name, Transform parent = null, bool active = true)
		{
			return Ui(name, parent, active).Add<Canvas>();
		}

		/// <summary>A blank placeholder sprite.</summary>
		public static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
	}
}
