// The host's settings, read from the environment (see README).
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Settings
	{
		public static string NetAddress = "127.0.0.1";
		public static int NetPort = 7777;
		public static float TimeScale = 1f;

		/// <summary>
		/// PlayerPrefs is opened before UserName is written, so the name lands in the chosen store,
		/// which defaults to .battleship under the user profile.
		/// </summary>
		public static void Apply(string[] args)
		{
			string prefs = Environment.GetEnvironmentVariable("BATTLESHIP_PREFS_DIR");
			PlayerPrefs.Open(string.IsNullOrEmpty(prefs) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".battleship") : prefs);
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BATTLESHIP_SHEETS_DIR")))
				Environment.SetEnvironmentVariable("BATTLESHIP_SHEETS_DIR", Path.Combine(AppContext.BaseDirectory, "spreadsheets"));
			string name = Environment.GetEnvironmentVariable("BATTLESHIP_PLAYER_NAME");
			if (!string.IsNullOrEmpty(name)) PlayerPrefs.SetString("UserName", name);
			// Only an unset variable keeps the default; a set but empty one gives an empty
			// address.
			NetAddress = Environment.GetEnvironmentVariable("BATTLESHIP_NET_ADDRESS") ?? NetAddress;
			if (int.TryParse(Environment.GetEnvironmentVariable("BATTLESHIP_NET_PORT"), out int port)) NetPort = port;
			// Parsed with the invariant culture, so 0.5 reads the same on any locale; unparsable
			// values keep the defaults.
			if (float.TryParse(Environment.GetEnvironmentVariable("BATTLESHIP_TIME_SCALE"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float scale)) TimeScale = scale;
			// Applied even without the variable, so the clock runs at TimeScale, 1 by default.
			Time.timeScale = TimeScale;
		}
	}
}
