// Prints what a player would see: the active scenes, the active panels with their texts and controls, the boards and the log.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class ScreenPrinter
	{
		static int s_logShown;

		public static string Print()
		{
			var sb = new StringBuilder();
			sb.AppendLine("== scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name))
				+ " (active: " + SceneManager.GetActiveScene().name + ")");
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
				PrintUi(canvas.transform, 0, Vector2.zero, sb);
			foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>().Where(t => t.text.Length > 0))
				sb.AppendLine(t.name + ": " + t.text);
			foreach (TutorialCursor hand in Object.FindObjectsOfType<TutorialCursor>().Where(h => !(h.transform is RectTransform) && Camera.main != null && Boards.OnScreen(Boards.Screen(h.transform.position))))
				sb.AppendLine(hand.name + ": pointing at " + Nearest<ShipKeeper>(hand.transform));
			foreach (string l in GUILayout.Drawn) sb.AppendLine("gui: " + l);
			Boards.Print(sb);
			lock (Debug.Lines)
			{
				foreach (string l in Debug.Lines.Skip(s_logShown)) sb.AppendLine("log: " + l);
				s_logShown = Debug.Lines.Count;
			}
			return sb.ToString();
		}

		/// <summary>One line a control or text, indented under its panel; what is inactive, shrunk to nothing,
		/// faded out or moved off the screen is not seen. UI positions are in the 1920x1080 reference
		/// resolution, which a canvas scales to the screen.</summary>
		static void PrintUi(Transform t, int depth, Vector2 offset, StringBuilder sb)
		{
			if (t is RectTransform r && t.GetComponent<Canvas>() == null) offset += r.anchoredPosition;
			if (!t.gameObject.activeInHierarchy || t.localScale.x == 0f || t.GetComponent<CanvasGroup>()?.alpha == 0f
				|| !(Mathf.Abs(offset.x) <= 1010f && Mathf.Abs(offset.y) <= 590f)) return;
			string line = Describe(t.gameObject);
			if (line != null) sb.Append(' ', depth * 2).AppendLine(line);
			foreach (Transform child in t) PrintUi(child, line != null ? depth + 1 : depth, offset, sb);
		}

		static string Describe(GameObject go)
		{
			if (go.GetComponent<TutorialCursor>() != null) return go.name + ": pointing at " + Nearest<Button>(go.transform);
			if (go.GetComponent<Button>() is Button b) return "[" + go.name + "]" + (b.interactable ? "" : " (disabled)") + Caption(go);
			if (go.GetComponent<Toggle>() is Toggle t) return "[" + (t.isOn ? "x" : " ") + "] " + go.name + (t.interactable ? "" : " (locked)") + Caption(go);
			if (go.GetComponent<Slider>() is Slider s) return go.name + " = " + s.value.ToString("0.#");
			if (go.GetComponent<Dropdown>() is Dropdown d) return go.name + " = " + d.captionText?.text + " <" + string.Join(" | ", d.options.Select(o => o.text)) + ">";
			if (go.GetComponent<Spine.Unity.SkeletonGraphic>() is Spine.Unity.SkeletonGraphic g) return go.name + ": skin " + g.Skeleton?.Skin?.Name;
			if (go.GetComponent<Text>() is Text x)
			{
				if (x.text.Length == 0 || go.transform.parent?.GetComponent<Selectable>() != null) return null;
				return go.name + ": " + x.text;
			}
			return go.GetComponent<Canvas>() != null || go.transform.childCount > 0 && go.GetComponentsInChildren<Text>().Length > 0 ? go.name + ":" : null;
		}

		/// <summary>The name of the active object of that kind nearest to t.</summary>
		static string Nearest<T>(Transform t) where T : Component
			=> Object.FindObjectsOfType<T>().OrderBy(c => Vector2.Distance(c.transform.position, t.position)).FirstOrDefault()?.name;

		static string Caption(GameObject go)
		{
			Text t = go.GetComponentsInChildren<Text>().FirstOrDefault(x => x.text.Length > 0);
			return t != null ? " " + t.text : "";
		}
	}
}
