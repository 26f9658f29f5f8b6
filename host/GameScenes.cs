// The game's scenes as the Unity project held them: each a builder that makes its objects.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class GameScenes
	{
		public const string First = "FirstScene";

		public static void Register()
		{
			SceneManager.RegisterScene(First, () => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
		}
	}
}
