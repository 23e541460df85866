using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh world with the example's scenes, as the example runs the game.
public abstract class GameTest
{
	protected GameTest()
	{
		Host.Reset();
		Scenes.Register();
		// No scenario is chosen at the start; tests that need one set it.
		MainScript.mCurrentScenarioID = -1;
	}

	protected static void StartGame(MainScript.GameEdition edition = MainScript.GameEdition.CraneMissions_Full, bool devMessageSeen = true)
	{
		// Skipping the dev message by default keeps its screen out of the taps; pass false to see
		// it.
		if (devMessageSeen) DataStore.SetCurrentDevMessageSeen();
		new GameObject("Main").AddComponent<MainScript>().mEdition = edition;
		Host.Run(0.2f);
	}

	protected static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Host.Run(0.2f);
	}

	// Loads a level that the test composes, and OKs its briefing.
	protected static PlayerScript PlayLevel(Action compose)
	{
		StartGame();
		Host.AddScene("testlevel", compose);
		Load("testlevel");
		Tap("menu/but_ok");
		return (PlayerScript)UnityEngine.Object.FindObjectOfType(typeof(PlayerScript));
	}

	// A texture by its name under textures/, or a label by its text.
	static bool Names(string drawn, string what)
	{
		// A texture name must be followed by a space or the end, so "levelstar3" does not match
		// "levelstar30".
		return drawn.Contains("textures/" + what + " ") || drawn.EndsWith("textures/" + what) || drawn.Contains("\"" + what);
	}

	protected static bool Shows(string what) { return Host.Drawn.Any(d => Names(d, what)); }
	protected static bool Printed(string what) { return Host.Lines.Any(l => l.Contains(what)); }

	// The screen rectangle (x, y, width, height) of the first button, texture or label that shows this.
	protected static float[] Area(string what)
	{
		string line = Host.Drawn.First(d => Names(d, what));
		// Parses the "[x,y wxh]" form that Rect.ToString writes: "[10,70 60x60]" gives 10, 70, 60,
		// 60.
		string[] r = line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1).Split(' ', ',', 'x');
		return r.Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
	}

	// Taps the middle of the first button, texture or label that shows this.
	protected static void Tap(string what)
	{
		float[] n = Area(what);
		// For that rectangle the tap lands at (40, 100).
		Host.Tap(n[0] + n[2] / 2, n[1] + n[3] / 2);
		Host.Run(0.1f);
	}

	protected static GameObject Floor() { return Scenes.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 1)); }

	protected static BlockScript Fixed(float x, float y, float w, float h)
	{
		return Scenes.Box("Fixed", new Vector3(x, y, 0), new Vector3(w, h, 1)).AddComponent<BlockScript>();
	}

	protected static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
}
