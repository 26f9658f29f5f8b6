// Stand-in for Unity's runtime services: Time, Input, Debug, PlayerPrefs, Application, Screen, Cursor, QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	/// <summary>Mouse and keys, set by the host from typed commands; Down and Up last one frame.</summary>
	public static class Input
	{
		static readonly bool[] s_held = new bool[3], s_down = new bool[3], s_up = new bool[3];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) => s_held[button];
		public static bool GetMouseButtonDown(int button) => s_down[button];
		public static bool GetMouseButtonUp(int button) => s_up[button];
		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static void PressMouse(int button) { s_held[button] = true; s_down[button] = true; }
		public static void ReleaseMouse(int button) { s_held[button] = false; s_up[button] = true; }
		public static void SetKey(KeyCode key, bool held) { if (held) s_keys.Add(key); else s_keys.Remove(key); }
		internal static void EndFrame()
		{
			Array.Clear(s_down, 0, 3); Array.Clear(s_up, 0, 3);
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Every line logged, for the host's screen and the tests.</summary>
		public static readonly List<string> Lines = new List<string>();
		public static bool Echo = true;
		static void Write(LogType type, object message)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
			lock (Lines) Lines.Add(line);
			if (Echo) Console.WriteLine("[log] " + line);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to point at that object from the
		/// editor's console, and the logged line is the same as without it.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
	}

	/// <summary>Kept in prefs.txt in the folder named by BATTLESHIP_PREFS_DIR (default ~/.battleship).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_file;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
				{
					string dir = Environment.GetEnvironmentVariable("BATTLESHIP_PREFS_DIR");
					if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".battleship");
					Open(dir);
				}
				return s_values;
			}
		}

		/// <summary>Reads the prefs kept in a folder (the host reads them at start; tests restart with it).</summary>
		public static void Open(string folder)
		{
			s_file = Path.Combine(folder, "prefs.txt");
			s_values = new Dictionary<string, string>();
			if (File.Exists(s_file))
				foreach (string line in File.ReadAllLines(s_file))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) s_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
		}

		public static void Save()
		{
			var values = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(s_file));
			File.WriteAllLines(s_file, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
	}

	public static class Application
	{
		public static event Action quitting;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only raises quitting. Unity ends the player and saves PlayerPrefs on quit, but this stub
		/// does neither, so prefs.txt is written only by Save.
		/// </summary>
		public static void Quit() { quitting?.Invoke(); }
		/// <summary>
		/// Prints the link instead of opening it in a browser as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	/// <summary>As the Unity player does, the chosen resolution is kept in the prefs for the next start.</summary>
	public static class Screen
	{
		const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", FullKey = "Screenmanager Fullscreen mode";
		static int? s_width, s_height;
		public static int width => s_width ?? (int)(s_width = PlayerPrefs.GetInt(WidthKey, 1920));
		public static int height => s_height ?? (int)(s_height = PlayerPrefs.GetInt(HeightKey, 1080));
		public static Resolution[] resolutions => new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }
			.Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
		/// <summary>
		/// Only records the size and puts it in the prefs. Unlike Unity, no window is resized.
		/// </summary>
		public static void SetResolution(int w, int h, bool full)
		{
			s_width = w; s_height = h;
			PlayerPrefs.SetInt(WidthKey, w); PlayerPrefs.SetInt(HeightKey, h); PlayerPrefs.SetInt(FullKey, full ? 1 : 0);
		}
		internal static void Reset() { s_width = s_height = null; }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static Texture2D texture { get; private set; }
		/// <summary>
		/// Only the texture is kept; hotspot and mode are ignored and no cursor is drawn, unlike
		/// Unity.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Cursor.texture = texture; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
