// Stand-in for Unity's GameObject, Transform and RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		[SerializeField] bool m_IsActive = true;
		[SerializeField] string m_TagString = "Untagged";
		[SerializeField] int m_Layer;
		internal SceneData m_scene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
		{
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect, SceneData scene = null)
		{
			this.name = name;
			m_scene = scene ?? Engine.CreationScene;
			var tr = rect ? new RectTransform() : new Transform();
			tr.m_gameObject = this;
			m_components.Add(tr);
			m_scene.roots.Add(this);
		}

		public Transform transform => (Transform)m_components[0];
		public GameObject gameObject => this;
		public Scene scene => new Scene(m_scene);
		public bool activeSelf => m_IsActive;
		public bool activeInHierarchy => m_IsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Any string is stored as the tag in this stub, while Unity throws when a tag not defined
		/// in the tag manager is assigned.
		/// </summary>
		public string tag { get { return m_TagString; } set { m_TagString = value; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public bool CompareTag(string t) => m_TagString == t;

		public void SetActive(bool value)
		{
			if (m_IsActive == value) return;
			m_IsActive = value;
			Engine.RefreshHierarchy(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is Behaviour b) Engine.RefreshBehaviour(b);
			return c;
		}

		internal IEnumerable<Component> Alive => m_components.Where(Object.IsAlive);
		public T GetComponent<T>() { foreach (var c in Alive) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) => Alive.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => Alive.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.Alive.OfType<T>());
			foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && (t.gameObject.activeInHierarchy || !activeInHierarchy)) return c;
			}
			return default(T);
		}

		/// <summary>
		/// Only a whole-name match is tried here, while Unity reads a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.m_TagString == tag && g.activeInHierarchy);

		internal void MoveToScene(SceneData s)
		{
			m_scene.roots.Remove(this); s.roots.Add(this);
			SetScene(s);
		}
		internal void SetScene(SceneData s)
		{
			m_scene = s;
			foreach (Transform c in transform.m_children) c.gameObject.SetScene(s);
		}
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable<Transform>
	{
		[SerializeField] internal Vector3 m_LocalPosition;
		[SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int i) => m_children[i];
		public IEnumerator<Transform> GetEnumerator() => m_children.ToList().GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_parent != null) m_parent.m_children.Remove(this);
			else gameObject.m_scene.roots.Remove(this.gameObject);
			m_parent = p;
			if (p != null) { p.m_children.Add(this); gameObject.SetScene(p.gameObject.m_scene); }
			else gameObject.m_scene.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) Engine.RefreshHierarchy(gameObject);
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale);
		public Quaternion rotation
		{
			get { return m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Here the anchored position is just the local position's x and y, while Unity measures it
		/// from the anchor reference point, so Unity's value can differ whenever the anchors or
		/// pivot are offset.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}
}
