// The typed commands that stand in for the mouse and keyboard (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
	public class Commands
	{
		float m_wait;
		public bool Busy => m_wait > 0f;
		public void Tick(float dt) { m_wait -= dt; }

		/// <summary>Runs one command line; false when the host should end.</summary>
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			Console.WriteLine("> " + line.Trim());
			try
			{
				switch (words[0])
				{
					case "quit": return false;
					case "wait": m_wait = float.Parse(words[1], CultureInfo.InvariantCulture); break;
					case "print": Console.Write(ScreenPrinter.Print()); break;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			return true;
		}
	}
}
