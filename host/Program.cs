// The start: plays the Unity player's part. Registers the game's scenes, loads the first one, runs
// the frame loop in real time and reads typed commands that stand in for the mouse and keyboard.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings.Apply(args);
			GameScenes.Register();
			bool quit = false;
			Application.quitting += () => quit = true;
			SceneManager.LoadScene(GameScenes.First);

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();

			var commands = new Commands();
			var clock = Stopwatch.StartNew();
			double last = 0;
			while (!quit)
			{
				while (!commands.Busy && lines.TryTake(out string line))
					if (!commands.Run(line)) quit = true;
				if (!commands.Busy && lines.IsCompleted && lines.Count == 0) quit = true;
				double now = clock.Elapsed.TotalSeconds;
				float dt = (float)(now - last);
				last = now;
				Engine.Step(dt);
				commands.Tick(dt);
				Thread.Sleep(Math.Max(0, 16 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
			}
			PlayerPrefs.Save();
			Engine.Reset();
			return 0;
		}
	}
}
