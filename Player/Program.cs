// The start: loads the first scene as the engine would and plays the game from typed commands,
// one a line: frames N, click PATH, clickat X Y, key KEYCODE, type TEXT, screen, quit.
using System;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Debug.Echo = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
			Scenes.RegisterAll();
			Host.LoadScene(args.Length > 0 ? args[0] : "splashScreen");
			Host.Step();
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string answer = Run(line.Trim());
				if (answer == null) break;
				if (answer.Length > 0) Console.WriteLine(answer);
			}
			return 0;
		}

		/// <summary>Carries out one command; its output, "" for none, or null to end the run.</summary>
		public static string Run(string command)
		{
			int space = command.IndexOf(' ');
			string verb = space < 0 ? command : command.Substring(0, space);
			string rest = space < 0 ? "" : command.Substring(space + 1).Trim();
			switch (verb)
			{
				case "":
					return "";
				case "frames":
					Host.Step(int.Parse(rest));
					return "";
				case "click":
					GameObject target = Clickable(rest.TrimStart('/'));
					Vector3? point = target == null ? null : Host.ScreenPointOf(target);
					if (point == null) return "no collider to click at " + rest;
					return Click(point.Value.x, point.Value.y);
				case "clickat":
					string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					return Click(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
				case "key":
					KeyCode key;
					if (!Enum.TryParse(rest, true, out key)) return "no such key: " + rest;
					Host.PressKey(key);
					Host.Step();
					return "";
				case "type":
					// \b in the text is a backspace, as the keyboard types it.
					Host.Type(rest.Replace("\\b", "\b"));
					Host.Step();
					return "";
				case "screen":
					return Host.Screen().TrimEnd('\n');
				case "quit":
					return null;
				default:
					return "unknown command: " + verb;
			}
		}

		/// <summary>The first active object at the path with its collider on: of several of one name, the
		/// one that can be clicked.</summary>
		static GameObject Clickable(string path)
		{
			foreach (Collider2D collider in UnityEngine.Object.FindObjectsOfType<Collider2D>())
				if (collider.enabled && Host.PathOf(collider.gameObject) == path) return collider.gameObject;
			return null;
		}

		/// <summary>The mouse moves over the point, then presses and releases across frames; a point
		/// outside the window is no click that the game gets.</summary>
		static string Click(float x, float y)
		{
			if (x < 0f || y < 0f || x >= Screen.width || y >= Screen.height) return "out of the view: " + x + " " + y;
			Host.MoveMouse(x, y);
			Host.Step();
			Host.SetMouseButton(0, true);
			Host.Step();
			Host.SetMouseButton(0, false);
			Host.Step();
			return "";
		}
	}
}
