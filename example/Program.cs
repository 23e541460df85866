/*
 * Starts the game without an engine and drives it from text commands. Options come as pairs, the
 * prefs file is loaded, the scene builders are registered, and the Main object with MainScript is
 * made and run for two frames. After that, each line of standard input is one command that feeds a
 * finger, a key, a pause or some time to the host, and most commands then run one frame. Prefs are
 * saved on "quit", at the end of input, or when the game quits.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// Does the host's part: creates the first scene's object with MainScript, composes each scene the
// game loads, feeds the commands read from standard input and prints what the game does.
public static class Program
{
	const string Usage = "commands: tap X Y, hold X Y, move X Y, release, key NAME, wait SECONDS, pause, screen, quit";

	public static void Main(string[] args)
	{
		string edition = "CraneMissions_Full";
		string prefs = "cranemissions.prefs";
		// A trailing option with no value is ignored; for example, args {"--prefs"} keeps the
		// default file.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--edition") edition = args[i + 1];
			if (args[i] == "--prefs") prefs = args[i + 1];
		}
		Host.Printer = Console.WriteLine;
		PlayerPrefs.UseFile(Path.GetFullPath(prefs));
		Scenes.Register();
		MainScript main = new GameObject("Main").AddComponent<MainScript>();
		// An edition name that is not a GameEdition member throws here, outside the command loop's
		// catch.
		main.mEdition = (MainScript.GameEdition)Enum.Parse(typeof(MainScript.GameEdition), edition);
		// A level load requested during a frame happens at that frame's end, so these frames let
		// MainScript start and bring up its first scene before any command.
		Host.Run(2 * Host.FrameTime);

		string line;
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			// Text after '#' is dropped; for example, "tap 100 200 # play" gives {tap, 100, 200}.
			string[] w = line.Split('#')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try {
				switch (w[0]) {
					case "tap": Host.Tap(Number(w[1]), Number(w[2])); break;
					// Hold, move and release each run one frame so that the game sees that touch
					// phase; tap runs its own two frames.
					case "hold": Host.FingerDown(Number(w[1]), Number(w[2])); Host.Frame(); break;
					case "move": Host.FingerMove(Number(w[1]), Number(w[2])); Host.Frame(); break;
					case "release": Host.FingerUp(); Host.Frame(); break;
					case "key": Host.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Host.Frame(); break;
					case "wait": Host.Run(Number(w[1])); break;
					case "pause": Host.Pause(); Host.Frame(); break;
					case "screen": foreach (string d in Host.Drawn) Console.WriteLine("  " + d); break;
					case "quit": PlayerPrefs.Save(); return;
					default: Console.WriteLine(Usage); break;
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
				// A missing argument, a number that can't be parsed or an unknown key name prints
				// the usage instead of ending the loop.
				Console.WriteLine(Usage);
			}
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any system locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
