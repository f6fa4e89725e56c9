/*
 * Main fixes the culture to invariant, applies the GAME_DATA, GAME_SERVER and GAME_DEVICE settings
 * and loads Splash. It then feeds each input line to Command, and an exception from a command is
 * printed while the loop goes on.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: reads the settings, registers the scenes, loads Splash and then runs typed commands,
/// one a line, until quit, the end of input or Application.Quit.
/// </summary>
public class Program
{
	public static void Main(string[] args)
	{
		// Setting both covers this thread and any threads started later.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Settings();
		Engine.echo = true;
		Scenes.Register();
		Engine.LoadScene("Splash");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				if (!Command(line.Trim()))
					break;
			}
			catch (Exception e)
			{
				// Example: "click 5" has no y, so w[2] throws IndexOutOfRangeException; the
				// message is printed and the next line is read.
				Console.WriteLine("error: " + e.Message);
			}
		}
		PlayerPrefs.Save();
	}

	public static void Settings()
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		Engine.dataPath = string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-platformer") : Path.GetFullPath(data);
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (!string.IsNullOrEmpty(server))
			Global.serverUrl = server.EndsWith("/") ? server : server + "/";
		// Any value except exactly Handheld gives Desktop.
		Engine.device = Environment.GetEnvironmentVariable("GAME_DEVICE") == "Handheld" ? DeviceType.Handheld : DeviceType.Desktop;
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>Runs one typed command; false ends the program.</summary>
	public static bool Command(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return true;
		// rest is everything after the command word, with inner spaces kept: "type a  b" gives "a
		// b".
		string rest = line.Substring(line.IndexOf(w[0]) + w[0].Length).Trim();
		switch (w[0])
		{
			case "quit": return false;
			case "wait": Engine.Run(F(w[1])); break;
			case "click": Engine.Click(F(w[1]), F(w[2])); break;
			case "down": Engine.Down(F(w[1]), F(w[2])); break;
			case "move": Engine.Move(F(w[1]), F(w[2])); break;
			case "up": Engine.Up(F(w[1]), F(w[2])); break;
			case "pinch": Engine.Pinch(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
			case "key": Engine.Key(w[1]); break;
			case "hold": Engine.Hold(w[1]); break;
			case "release": Engine.Release(w[1]); break;
			// The last word is the value and the words before it form the axis name: "axis Mouse X
			// 0.5" gives "Mouse X" and 0.5.
			case "axis": Engine.Axis(rest.Substring(0, rest.LastIndexOf(' ')), F(w[w.Length - 1])); break;
			case "button": Engine.Button(rest); break;
			case "type": Engine.TypeText(rest); break;
			case "screen":
				foreach (string s in Engine.screen)
					Console.WriteLine(s);
				break;
			case "scene": Console.WriteLine(Application.loadedLevelName); break;
			case "load": Engine.LoadScene(w[1]); break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}
}
