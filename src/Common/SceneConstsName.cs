/*
 * Holds scene names as static strings so code can refer to scenes by a shared field; MainMenu
 * names the scene "Start".
 */
using UnityEngine;

namespace Common
{
    public class SceneConstsName
    {
        public static string FirstScene = "FirstScene";
        public static string MainMenu = "Start";
        public static string Game = "Game";
		public static string NetworkLobby = "NetworkLobby";
		public static string Settings = "Settings";
        public static string AchievememntTest = "TestAchv";
        public static string GoToNetworkScene = "GoToNetworkScene";


    }
}
