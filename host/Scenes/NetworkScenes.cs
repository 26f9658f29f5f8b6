// The network lobby scene (the lobby manager with its panels under it) and the redirect scene that opens it.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class GameScenes
	{
		/// <summary>
		/// Builds the lobby scene: a tagged LobbyManager root holding the LobbyManager, its
		/// ButtonsActions and a canvas of four panels whose buttons call the lobby, the gui or the
		/// actions. Fields are filled as (name, value) pairs, so each key must match a field of
		/// that type exactly.
		/// </summary>
		static void BuildNetworkLobby()
		{
			MainCamera();
			GameObject root = Go("LobbyManager");
			root.tag = "LobbyManager";
			// Both players are built through Engine.BuildAsset and handed to the manager as
			// lobbyPlayerPrefab and playerPrefab; the lobby player shares the manager's Lobby
			// notifier.
			var lobbyPlayer = Engine.BuildAsset(() => Go("LobbyPlayer").Add<LobbyPlayer>(("m_lobbyNotifier", Assets.Lobby)));
			var netPlayer = Engine.BuildAsset(() => Go("NetworkPlayer").Add<NetworkPlayer>().gameObject);
			// maxPlayers and minPlayers are both 2, so a match needs exactly two players. Address
			// and port are copied from Settings when this runs, so a later change to Settings does
			// not reach this manager.
			var lobby = root.Add<LobbyManager>(("m_lobbyNotifier", Assets.Lobby), ("m_gameSettings", Assets.GameSettings),
				("lobbyScene", Common.SceneConstsName.NetworkLobby), ("playScene", Common.SceneConstsName.Game), ("maxPlayers", 2), ("minPlayers", 2),
				("networkAddress", Settings.NetAddress), ("networkPort", Settings.NetPort), ("lobbyPlayerPrefab", lobbyPlayer), ("playerPrefab", netPlayer));
			var actions = root.Add<ButtonsActions>();

			Transform canvas = Canvas("LobbyCanvas", root.transform).transform;
			var gui = canvas.gameObject.AddComponent<LobbyGui>();
			GameObject start = Ui("StartPanel", canvas, false);
			LocalLabel("Title", start.transform, "Menu_Network");
			AnimatedButton("QuickPlayButton", start.transform, "Lobby_Play", lobby.QuickPlay);
			AnimatedButton("BackButton", start.transform, "Settings_Back", actions.LoadFirstSceme);

			GameObject wait = Ui("WaitPanel", canvas, false);
			Text info = Label("Info", wait.transform);
			Text timer = Label("WaitTimer", wait.transform);
			Transform me = Ui("Player", wait.transform).transform;
			Text myName = Label("PlayerName", me);
			Avatar("PlayerAvatar", me, true);
			Transform enemy = Ui("Enemy", wait.transform).transform;
			Text enemyName = Label("EnemyName", enemy);
			AvatarHandler enemyAvatar = Avatar("EnemyAvatar", enemy, false);
			// The enemy avatar starts inactive; it and the EnemyNone placeholder are both handed
			// to the gui below.
			enemyAvatar.gameObject.SetActive(false);
			GameObject none = Ui("EnemyNone", enemy);
			LocalLabel("Text", none.transform, "Lobby_NoEnemy");
			AnimatedButton("CancelButton", wait.transform, "Lobby_Cancel", gui.Cancel);

			GameObject error = Ui("ErrorPanel", canvas, false);
			Text errorText = Label("ErrorText", error.transform);
			AnimatedButton("TryAgainButton", error.transform, "Lobby_TryAgain", gui.PlayAgain);
			AnimatedButton("BackButton", error.transform, "Settings_Back", actions.LoadFirstSceme);

			GameObject lost = Ui("DisconnectPanel", canvas, false);
			LocalLabel("Text", lost.transform, "Network_Lobby_11");
			AnimatedButton("CloseButton", lost.transform, "Lobby_Close", gui.CloseAfterDisconnect);

			// The gui gets the same Lobby and GameSettings assets as the manager, plus every panel
			// and text it switches or fills.
			gui.Set("m_lobbyNotifier", Assets.Lobby).Set("m_gameSettings", Assets.GameSettings).Set("m_startPanel", start).Set("m_waitPanel", wait)
				.Set("m_ErrorPanel", error).Set("m_DisconnectPanel", lost).Set("m_infoText", info).Set("m_errorText", errorText)
				.Set("_PlayerNameText", myName).Set("_EnemyNameText", enemyName).Set("_WaitTimerText", timer)
				.Set("_enemyAvatar", enemyAvatar).Set("_enemyNone", none);
			// Created at the scene root, not under LobbyManager.
			Go("LobbyCancelActionAllower").Add<LobbyCancelActionAllower>();

			// Each avatar is an Image with a child Eyes skeleton drawn from Assets.EyesData; mine
			// marks the local player's avatar, and _RandomAvatar is off for both.
			AvatarHandler Avatar(string name, Transform parent, bool mine)
			{
				GameObject go = Ui(name, parent);
				go.Add<Image>();
				var eyes = Ui("Eyes", go.transform).Add<SkeletonGraphic>(("skeletonDataAsset", Assets.EyesData));
				return go.Add<AvatarHandler>(("_eyes", eyes), ("_animationConfig", Assets.AnimationConfig), ("_isMyAvatar", mine), ("_RandomAvatar", false));
			}
		}

		/// <summary>
		/// The redirect scene holds only one GoToNetworkScene object, with no camera.
		/// </summary>
		static void BuildGoToNetworkScene() => Go("GoToNetworkScene").Add<GoToNetworkScene>();
	}
}
