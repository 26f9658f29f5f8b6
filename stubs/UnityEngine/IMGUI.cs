// Stand-in for Unity's immediate-mode GUI (GUILayout, GUI): labels and boxes are collected for the host to print; a button is true in the frame the host presses its label.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUILayout
	{
		static readonly List<string> s_lines = new List<string>();
		static readonly HashSet<string> s_pressed = new HashSet<string>();
		static readonly List<string> s_lastFrame = new List<string>();

		/// <summary>What the last frame's OnGUI drew: one line an item.</summary>
		public static IReadOnlyList<string> Drawn => s_lastFrame;
		/// <summary>Presses a button by its label in the next frame.</summary>
		public static void Press(string label) { s_pressed.Add(label); }

		internal static void BeginFrame() { s_lines.Clear(); }
		internal static void EndFrame()
		{
			s_lastFrame.Clear();
			s_lastFrame.AddRange(s_lines);
			s_pressed.Clear();
		}

		public static bool Button(string text)
		{
			s_lines.Add("[" + text + "]");
			return s_pressed.Contains(text);
		}
		public static void Label(string text) { s_lines.Add(text); }
		public static void Box(string text) { s_lines.Add("| " + text + " |"); }
		public static void Box(GUIContent content) { Box(content.image != null ? content.image.name : ""); }
		public static void BeginArea(Rect rect) { }
		public static void EndArea() { }
	}
	public class GUIContent { public Texture image; public GUIContent(Texture image) { this.image = image; } }
}
