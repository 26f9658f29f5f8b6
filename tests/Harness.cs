// Drives the host's scenes frame by frame with a fixed time step, as the program joins them.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class Harness : IDisposable
	{
		protected readonly string PrefsDir = Path.Combine(Path.GetTempPath(), "battleship-tests-" + Guid.NewGuid().ToString("N"));
		protected readonly Commands Commands = new Commands();

		protected Harness()
		{
			Debug.Echo = false;
			Environment.SetEnvironmentVariable("BATTLESHIP_PREFS_DIR", PrefsDir);
			Restart();
		}

		/// <summary>A fresh start of the program: everything gone, prefs read again from their file.</summary>
		protected void Restart()
		{
			Engine.Reset();
			Assets.Reset();
			Settings.Apply(new string[0]);
			GameScenes.Register();
		}

		protected void Load(string scene) { UnityEngine.SceneManagement.SceneManager.LoadScene(scene); Frames(2); }

		protected void Frames(int n) { for (int i = 0; i < n; i++) { Commands.Tick(1f / 30f); Engine.Step(1f / 30f); } }

		protected void Seconds(float s) => Frames((int)(s * 30f) + 1);

		/// <summary>Runs a typed command and the frames it needs.</summary>
		protected void Type(string line)
		{
			Assert.True(Commands.Run(line));
			while (Commands.Busy) Frames(1);
		}

		protected string Screen() => ScreenPrinter.Print();

		/// <summary>The loading screen, on to the main menu.</summary>
		protected void StartToMenu()
		{
			Load(GameScenes.First);
			Seconds(5f);
		}

		/// <summary>Steps frames until the condition holds; fails after the given game seconds.</summary>
		protected void Until(Func<bool> condition, float seconds, string what)
		{
			for (int i = 0; i < seconds * 30f; i++)
			{
				if (condition()) return;
				Frames(1);
			}
			Assert.Fail("timed out waiting for " + what + "\n" + Screen());
		}

		protected static bool Active(string name) => GameObject.Find(name) != null;

		protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

		protected static string[] Errors() { lock (Debug.Lines) return Debug.Lines.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray(); }

		public virtual void Dispose()
		{
			Engine.Reset();
			lock (Debug.Lines) Debug.Lines.Clear();
			if (Directory.Exists(PrefsDir)) Directory.Delete(PrefsDir, true);
		}
	}
}
