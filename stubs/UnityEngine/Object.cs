// Stand-in for Unity's object model: Object, ScriptableObject, Component, Behaviour and the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		internal bool m_dontDestroy;
		[SerializeField] string m_Name = "";
		static int s_nextId;
		readonly int m_id = ++s_nextId;

		public string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public override string ToString() => name + " (" + GetType().Name + ")";

		internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
		public static implicit operator bool(Object o) => IsAlive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
		public override int GetHashCode() => m_id;

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this moves its whole root hierarchy to the persistent scene,
			// whereas Unity's DontDestroyOnLoad works only on root objects and only warns for a
			// child.
			if (go != null) go.transform.root.gameObject.MoveToScene(Engine.DontDestroyScene);
			else if (IsAlive(target)) target.m_dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation, null);
		public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T)).Cast<T>().ToArray();
	}

	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

	/// <summary>An asset. CreateInstance runs Awake and OnEnable, as in Unity.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Engine.SendMessage(so, "Awake");
			Engine.SendMessage(so, "OnEnable");
			return so;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public new string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool m_awoken, m_started, m_isOn;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; Engine.RefreshBehaviour(this); }
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// The constructors discard their types and AddComponent never reads this attribute, so nothing
	/// required is added, whereas Unity adds missing required components along with the component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute { public int order; public DefaultExecutionOrder(int order) { this.order = order; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public sealed class SpaceAttribute : PropertyAttribute { }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
}
