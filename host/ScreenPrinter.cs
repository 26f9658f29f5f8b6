// Prints what a player would see: the active scenes, panels with their texts, the boards and the log.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class ScreenPrinter
	{
		static int s_logShown;

		public static string Print()
		{
			var sb = new StringBuilder();
			sb.AppendLine("== scene: " + SceneManager.GetActiveScene().name);
			lock (Debug.Lines)
			{
				foreach (string l in Debug.Lines.Skip(s_logShown)) sb.AppendLine("log: " + l);
				s_logShown = Debug.Lines.Count;
			}
			return sb.ToString();
		}
	}
}
