// Stand-in for the Unity player's core loop: life-cycle messages, coroutines, Invoke, Destroy, Instantiate and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		static int s_nextHandle;
		public readonly int handle = ++s_nextHandle;
		public string name;
		public int buildIndex = -1;
		public bool isLoaded, isAsset;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	/// <summary>The frame loop that the host (in real time) and the tests (frame by frame) drive.</summary>
	public static class Engine
	{
		internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
		internal static readonly SceneData AssetScene = new SceneData { name = "Assets", isAsset = true };
		internal static readonly List<SceneData> Loaded = new List<SceneData>();
		internal static SceneData Active;
		static SceneData s_building;
		static int s_suspend;
		static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float time)> s_destroy = new List<(Object, float)>();
		static readonly List<Action> s_frameActions = new List<Action>();
		static readonly SceneData s_default = new SceneData { name = "", isLoaded = true };

		/// <summary>Raised once each frame after the scripts' Update and coroutines (tweens and animation stand-ins use it).</summary>
		public static event Action PostUpdate;
		/// <summary>Raised at the start of each frame before any script runs (the network stand-in reads its sockets here).</summary>
		public static event Action PreUpdate;

		internal static SceneData CreationScene => s_building ?? Active ?? s_default;

		/// <summary>Builds an asset (a prefab) that lives in no scene and gets no life-cycle calls.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			SceneData previous = s_building;
			s_building = AssetScene;
			try { return build(); }
			finally { s_building = previous; }
		}

		internal static void BuildScene(SceneData scene, Action build)
		{
			SceneData previous = s_building;
			s_building = scene;
			s_suspend++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_building = previous; s_suspend--; }
			Wake(scene.roots.ToList());
		}

		static void Wake(List<GameObject> roots)
		{
			var all = new List<Behaviour>();
			foreach (GameObject go in roots) all.AddRange(go.GetComponentsInChildren<Behaviour>(true));
			foreach (Behaviour b in all.OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0))
				RefreshBehaviour(b);
		}

		static bool Live(GameObject go) => go != null && !go.m_destroyed && go.m_scene != null && !go.m_scene.isAsset && s_suspend == 0;

		internal static void RefreshHierarchy(GameObject go)
		{
			if (!Live(go)) return;
			foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToArray()) RefreshBehaviour(b);
			foreach (Transform child in go.transform.m_children.ToArray()) RefreshHierarchy(child.gameObject);
		}

		internal static void RefreshBehaviour(Behaviour b)
		{
			GameObject go = b.gameObject;
			if (b.m_destroyed || !Live(go)) return;
			if (go.activeInHierarchy && !b.m_awoken)
			{
				b.m_awoken = true;
				s_behaviours.Add(b);
				if (b is MonoBehaviour mb) mb.Bind();
				SendMessage(b, "Awake");
				if (b.m_destroyed) return;
			}
			bool on = b.m_awoken && go.activeInHierarchy && b.enabled;
			if (on == b.m_isOn) return;
			b.m_isOn = on;
			if (!on && !go.activeInHierarchy) s_coroutines.RemoveAll(c => { if (c.owner == b) c.done = true; return c.owner == b; });
			SendMessage(b, on ? "OnEnable" : "OnDisable");
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo mi)) return mi;
			for (Type t = type; t != null && mi == null; t = t.BaseType)
				mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return s_methods[(type, name)] = mi;
		}
		internal static object SendMessage(object target, string name)
		{
			MethodInfo mi = FindMethod(target.GetType(), name);
			if (mi == null) return null;
			try { return mi.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
		internal static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- frame loop ----
		public static void Step(float deltaTime)
		{
			Time.deltaTime = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Run(() => PreUpdate?.Invoke());
			SceneManager.ProcessQueue();
			foreach (Action a in s_frameActions.ToArray()) { s_frameActions.Remove(a); Run(a); }

			Camera cam = Input.GetMouseButtonDown(0) ? Camera.main : null;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
				foreach (MonoBehaviour mb in hit.collider.gameObject.GetComponents<MonoBehaviour>()) if (mb.m_isOn) SendMessage(mb, "OnMouseDown");

			Behaviour[] snapshot = s_behaviours.ToArray();
			foreach (Behaviour b in snapshot)
				if (b.m_isOn && !b.m_started && !b.m_destroyed && b is MonoBehaviour mb)
				{
					b.m_started = true;
					if (SendMessage(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
				}
			foreach (Behaviour b in snapshot)
				if (b.m_isOn && b.m_started && !b.m_destroyed && b is MonoBehaviour mb && mb.m_update != null) Run(mb.m_update);

			foreach (InvokeEntry inv in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(inv) || Time.time < inv.time) continue;
				s_invokes.Remove(inv);
				// A method name that is not found is skipped silently by SendMessage; Unity logs
				// an error that the invoked method couldn't be called.
				if (!inv.owner.m_destroyed) SendMessage(inv.owner, inv.method);
			}
			StepCoroutines(false);
			Run(() => PostUpdate?.Invoke());

			foreach (Behaviour b in s_behaviours.ToArray())
				if (b.m_isOn && b.m_started && !b.m_destroyed && b is MonoBehaviour mb && mb.m_lateUpdate != null) Run(mb.m_lateUpdate);
			GUILayout.BeginFrame();
			// OnGUI runs once per frame here; Unity calls it several times per frame, once for
			// each GUI event such as layout, repaint and input.
			foreach (Behaviour b in s_behaviours.ToArray())
				if (b.m_isOn && !b.m_destroyed && b is MonoBehaviour mb && mb.m_onGUI != null) Run(mb.m_onGUI);
			GUILayout.EndFrame();
			StepCoroutines(true);
			ProcessDestroy();
			Input.EndFrame();
		}

		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void NextFrame(Action a) { s_frameActions.Add(a); }

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.owner == owner && which(c)) { c.done = true; s_coroutines.Remove(c); }
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.m_destroyed) { co.done = true; s_coroutines.Remove(co); continue; }
				if (co.endOfFrame != endOfFrame || Time.frameCount < co.resumeFrame) continue;
				object w = co.waitFor;
				// Only null, WaitForEndOfFrame, a due WaitForSeconds, a finished Coroutine or a
				// done AsyncOperation resume the routine; any other yielded value, such as an int,
				// leaves it waiting for good, whereas Unity resumes it on the next frame.
				bool ready = w == null || w is WaitForEndOfFrame
					|| (w is WaitForSeconds ws && Time.time >= co.resumeTime)
					|| (w is Coroutine other && other.done)
					|| (w is AsyncOperation op && op.isDone);
				if (ready) Advance(co);
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
				if (!moved)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; s_coroutines.Remove(co); return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = cur;
				co.endOfFrame = cur is WaitForEndOfFrame;
				co.resumeFrame = co.endOfFrame ? Time.frameCount : Time.frameCount + 1;
				if (cur is WaitForSeconds ws) co.resumeTime = Time.time + ws.seconds;
				return;
			}
		}

		// ---- Invoke ----
		internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float time; }
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) => s_invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => s_invokes.Any(i => i.owner == owner && (method == null || i.method == method));

		// ---- Destroy ----
		internal static void ScheduleDestroy(Object obj, float delay) { s_destroy.Add((obj, Time.time + delay)); }
		static void ProcessDestroy()
		{
			foreach (var d in s_destroy.ToArray())
				if (Time.time >= d.time) { s_destroy.Remove(d); if (!d.obj.m_destroyed) DestroyNow(d.obj); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				else go.m_scene?.roots.Remove(go);
				go.transform.m_destroyed = true;
				go.m_destroyed = true;
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { DestroyComponent(c); c.gameObject.m_components.Remove(c); }
			else
			{
				if (obj is ScriptableObject) { SendMessage(obj, "OnDisable"); SendMessage(obj, "OnDestroy"); }
				obj.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.m_isOn) { b.m_isOn = false; SendMessage(b, "OnDisable"); }
				if (b.m_awoken) SendMessage(b, "OnDestroy");
				s_behaviours.Remove(b);
				if (b is MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb, null); }
			}
			c.m_destroyed = true;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			var scenes = Loaded.Concat(new[] { DontDestroyScene, s_default }).ToList();
			if (s_building != null && !scenes.Contains(s_building)) scenes.Add(s_building);
			foreach (SceneData s in scenes)
				foreach (GameObject root in s.roots.ToArray())
					foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
						if (!t.gameObject.m_destroyed) yield return t.gameObject;
		}
		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in LiveObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (!c.m_destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { SendMessage(copy, "Awake"); SendMessage(copy, "OnEnable"); }
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			s_suspend++;
			GameObject root;
			try
			{
				SceneData scene = parent != null ? parent.gameObject.m_scene : CreationScene;
				root = CloneObjects(srcRoot, null, scene, map);
				foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
				root.name = srcRoot.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			finally { s_suspend--; }
			if (s_suspend == 0) Wake(new List<GameObject> { root });
			return (Object)map[original];
		}

		static GameObject CloneObjects(GameObject src, Transform parent, SceneData scene, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform, scene);
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) { scene.roots.Remove(go); go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children) CloneObjects(child.gameObject, go.transform, scene, map);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (TryCloneValue(f.GetValue(src), f.FieldType, map, out object value)) f.SetValue(dst, value);
				}
		}

		/// <summary>
		/// A list or array of lists or arrays passes this test and is copied, though Unity does not
		/// serialize nested collections.
		/// </summary>
		static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
			|| (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]));

		static bool TryCloneValue(object value, Type type, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (!Serializable(type)) return false;
			// A null field of a plain serializable class stays null in the clone; Unity's
			// serializer gives such a field a new default instance.
			if (value == null || type.IsPrimitive || type.IsEnum || value is string) return true;
			if (value is Object o) { if (map.TryGetValue(o, out object c)) result = c; return true; }
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { TryCloneValue(arr.GetValue(i), type.GetElementType(), map, out object v); copy.SetValue(v, i); }
				result = copy;
				return true;
			}
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) { TryCloneValue(item, type.GetGenericArguments()[0], map, out object v); copy.Add(v); }
				result = copy;
				return true;
			}
			if (type.IsValueType && type.Namespace == "UnityEngine") return true;
			// The copy takes the value's runtime type, so a derived instance in a base-typed field
			// stays derived; Unity serializes plain classes by the field's declared type.
			object inst = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(value.GetType(), true) : RuntimeHelpers.GetUninitializedObject(value.GetType());
			CopyFields(value, inst, map);
			result = inst;
			return true;
		}

		/// <summary>Destroys every scene and object and resets the clock: a fresh start for tests.</summary>
		public static void Reset()
		{
			foreach (SceneData s in Loaded.Concat(new[] { DontDestroyScene, s_default }).ToList())
				foreach (GameObject go in s.roots.ToArray()) DestroyNow(go);
			Loaded.Clear();
			Active = null;
			s_coroutines.Clear(); s_invokes.Clear(); s_destroy.Clear(); s_frameActions.Clear(); s_behaviours.Clear();
			SceneManager.ResetQueue();
			Time.time = 0f; Time.timeScale = 1f;
			Screen.Reset();
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { public readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal bool done, endOfFrame;
		internal int resumeFrame;
		internal float resumeTime;
	}

	public class MonoBehaviour : Behaviour
	{
		internal Action m_update, m_lateUpdate, m_onGUI;
		internal void Bind()
		{
			m_update = Bind("Update"); m_lateUpdate = Bind("LateUpdate"); m_onGUI = Bind("OnGUI");
		}
		Action Bind(string name)
		{
			MethodInfo mi = Engine.FindMethod(GetType(), name);
			return mi == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, mi);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.stack.Contains(routine)); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, _ => true); }
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking() => Engine.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}
}
