// The game's scenes as the Unity project held them: each a builder that makes its objects.
using Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class GameScenes
	{
		public const string First = "FirstScene";

		/// <summary>Registers every scene, in the build order of SceneConstsName.</summary>
		public static void Register()
		{
			SceneManager.RegisterScene(SceneConstsName.FirstScene, BuildFirstScene);
			SceneManager.RegisterScene(SceneConstsName.MainMenu, BuildMainMenu);
			SceneManager.RegisterScene(SceneConstsName.Game, BuildGame);
			SceneManager.RegisterScene(SceneConstsName.NetworkLobby, BuildNetworkLobby);
			SceneManager.RegisterScene(SceneConstsName.Settings, BuildSettings);
			SceneManager.RegisterScene(SceneConstsName.AchievememntTest, BuildTestAchv);
			SceneManager.RegisterScene(SceneConstsName.GoToNetworkScene, BuildGoToNetworkScene);
		}
	}
}
