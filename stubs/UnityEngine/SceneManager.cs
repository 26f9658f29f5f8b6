// Stand-in for UnityEngine.SceneManagement: scenes registered by name with a builder that makes their objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		internal void Complete() { isDone = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public int buildIndex => data?.buildIndex ?? -1;
		public int handle => data?.handle ?? 0;
		public bool IsValid() => data != null;
		public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
		public static bool operator ==(Scene a, Scene b) => a.data == b.data;
		public static bool operator !=(Scene a, Scene b) => a.data != b.data;
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		static readonly List<(string name, Action build)> s_registered = new List<(string, Action)>();
		static readonly List<Action> s_queue = new List<Action>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Registers a scene: its build index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_registered.RemoveAll(r => r.name == name);
			s_registered.Add((name, build));
		}

		public static int sceneCount => Engine.Loaded.Count;
		public static Scene GetActiveScene() => new Scene(Engine.Active);
		public static bool SetActiveScene(Scene scene)
		{
			if (scene.data == null || !scene.data.isLoaded) return false;
			Engine.Active = scene.data;
			return true;
		}
		public static Scene GetSceneByName(string name) => new Scene(Engine.Loaded.FirstOrDefault(s => s.name == name));
		public static Scene GetSceneAt(int index) => new Scene(Engine.Loaded[index]);

		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAsync(name, mode); }
		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(s_registered[index].name, LoadSceneMode.Single);
		/// <summary>
		/// The load runs only when the host calls ProcessQueue, and then all at once. Unlike
		/// Unity's AsyncOperation, progress never moves and activation cannot be held back.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			int index = s_registered.FindIndex(r => r.name == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation();
			s_queue.Add(() => { Load(index, mode); op.Complete(); });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));
		/// <summary>
		/// Unlike Unity, which refuses to unload the only loaded scene, this stub unloads whatever
		/// scene it is given, which can leave no scene loaded and Active null.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.data == null) return null;
			var op = new AsyncOperation();
			s_queue.Add(() => { Unload(scene.data); op.Complete(); });
			return op;
		}

		internal static void ProcessQueue()
		{
			while (s_queue.Count > 0)
			{
				Action a = s_queue[0];
				s_queue.RemoveAt(0);
				Engine.Run(a);
			}
		}
		internal static void ResetQueue() { s_queue.Clear(); }

		static void Load(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in Engine.Loaded.ToList()) Unload(s);
			var scene = new SceneData { name = s_registered[index].name, buildIndex = index };
			Engine.Loaded.Add(scene);
			if (mode == LoadSceneMode.Single || Engine.Active == null) Engine.Active = scene;
			Engine.BuildScene(scene, s_registered[index].build);
			scene.isLoaded = true;
			sceneLoaded?.Invoke(new Scene(scene), mode);
		}

		static void Unload(SceneData scene)
		{
			foreach (GameObject go in scene.roots.ToArray()) Engine.DestroyNow(go);
			scene.isLoaded = false;
			Engine.Loaded.Remove(scene);
			if (Engine.Active == scene) Engine.Active = Engine.Loaded.FirstOrDefault();
		}
	}
}
