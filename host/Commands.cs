// The typed commands that stand in for the mouse and keyboard (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public class Commands
	{
		float m_wait;
		GameObject m_pointerOver;
		readonly Queue<Action> m_steps = new Queue<Action>();

		/// <summary>True while a command still has frames to play or time to wait.</summary>
		public bool Busy => m_wait > 0f || m_steps.Count > 0;

		/// <summary>Called once a frame, before the frame runs.</summary>
		public void Tick(float dt)
		{
			if (m_steps.Count > 0) m_steps.Dequeue()();
			else m_wait -= dt;
		}

		/// <summary>Runs one command line; false when the host should end.</summary>
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			Console.WriteLine("> " + line.Trim());
			try
			{
				string rest = string.Join(" ", words.Skip(1));
				switch (words[0])
				{
					case "quit": return false;
					case "wait": m_wait = Float(words[1]); break;
					case "print": Console.Write(ScreenPrinter.Print()); break;
					case "press": Press(rest); break;
					case "slider": Find<Slider>(words[1]).value = Float(words[2]); Find<EventTrigger>(words[1]).OnPointerUp(new PointerEventData(EventSystem.current)); break;
					case "dropdown": SelectOption(Find<Dropdown>(words[1]), string.Join(" ", words.Skip(2))); break;
					case "gui": GUILayout.Press(rest); break;
					case "menu": ContextMenu(words[1], string.Join(" ", words.Skip(2))); break;
					case "set": SetField(words[1], words[2], string.Join(" ", words.Skip(3))); break;
					case "mouse": Input.mousePosition = Point(words, 1); PointerOver(words.Length == 2 ? Find(words[1]) : null); break;
					case "down": Input.PressMouse(0); break;
					case "up": Input.ReleaseMouse(0); break;
					case "click": Click(Point(words, 1)); PointerOver(null); break;
					case "drag": Drag(words); PointerOver(null); break;
					case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down"); break;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			return true;
		}

		static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		/// <summary>The active object of that name.</summary>
		public static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);
		static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>() ?? throw new ArgumentException(name + " has no " + typeof(T).Name);

		/// <summary>A UI button or toggle is clicked; any other object is clicked with the mouse.</summary>
		void Press(string name)
		{
			GameObject go = Find(name);
			Button b = go.GetComponent<Button>();
			Toggle t = go.GetComponent<Toggle>();
			if (b != null || t != null)
			{
				if (!(b != null ? b.Press() : t.Press())) Console.WriteLine(name + " is not interactable");
			}
			else Click(Boards.ObjectScreenPoint(name));
		}

		/// <summary>The pointer is over a UI object or elsewhere: as the event system, tells the object it leaves and the one it enters.</summary>
		void PointerOver(GameObject go)
		{
			if (go != null && !(go.transform is RectTransform)) go = null;
			if (go == m_pointerOver) return;
			if (m_pointerOver != null) m_pointerOver.GetComponent<EventTrigger>()?.OnPointerExit(new PointerEventData(EventSystem.current));
			m_pointerOver = go;
			if (go != null) go.GetComponent<EventTrigger>()?.OnPointerEnter(new PointerEventData(EventSystem.current));
		}

		static void SelectOption(Dropdown d, string option)
		{
			int index = int.TryParse(option, out int i) ? i : d.options.FindIndex(o => o.text == option);
			if (index < 0 || index >= d.options.Count) throw new ArgumentException("no option " + option);
			d.value = index;
		}

		/// <summary>Runs an asset's [ContextMenu] item, as the Unity editor does.</summary>
		static void ContextMenu(string asset, string item)
		{
			ScriptableObject a = Assets.Named(asset);
			MethodInfo mi = a.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item) ?? throw new ArgumentException("no menu item " + item);
			try { mi.Invoke(a, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		/// <summary>Sets an asset's field, as typed into the Unity inspector.</summary>
		static void SetField(string asset, string field, string value)
		{
			ScriptableObject a = Assets.Named(asset);
			Type type = a.Get(field)?.GetType() ?? typeof(string);
			a.Set(field, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
		}

		/// <summary>A board cell (`player X Y`, `enemy X Y`) or an object by name.</summary>
		static Vector3 Point(string[] words, int at)
		{
			if (words.Length >= at + 3 && int.TryParse(words[at + 1], out int x) && int.TryParse(words[at + 2], out int y))
				return Boards.CellScreenPoint(words[at], x, y);
			return Boards.ObjectScreenPoint(words[at]);
		}

		void Click(Vector3 point)
		{
			Input.mousePosition = point;
			m_steps.Enqueue(() => Input.PressMouse(0));
			m_steps.Enqueue(() => Input.ReleaseMouse(0));
		}

		/// <summary>Presses at the first point, moves over a few frames to the second and releases there.</summary>
		void Drag(string[] words)
		{
			bool cellFirst = words.Length >= 4 && int.TryParse(words[2], out _) && int.TryParse(words[3], out _);
			Vector3 from = Point(words, 1), to = Point(words, cellFirst ? 4 : 2);
			Input.mousePosition = from;
			m_steps.Enqueue(() => Input.PressMouse(0));
			const int frames = 12;
			for (int i = 1; i <= frames; i++)
			{
				Vector3 p = Vector3.Lerp(from, to, (float)i / frames);
				m_steps.Enqueue(() => Input.mousePosition = p);
			}
			m_steps.Enqueue(() => Input.ReleaseMouse(0));
		}

	}
}
