/*
 * Runs the example program end to end with scripted stdin and a given prefs file, then checks its
 * printed output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests : GameTest
{
	/// <summary>
	/// The console streams are restored in finally even if Main throws, and Host.Reset clears the
	/// world so a second run starts fresh.
	/// </summary>
	static string RunExample(string input, string prefs)
	{
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetIn(new StringReader(input));
		Console.SetOut(output);
		try {
			Program.Main(new[] { "--prefs", prefs });
		} finally {
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		Host.Reset();
		return output.ToString();
	}

	[Fact]
	public void TheReadmeSessionWinsLevelOneAndTheNextStartKeepsItsStarsAndSettings()
	{
		string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		string output = RunExample(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "session.txt")), prefs);
		Assert.Contains("scene: level_f1_1_1", output);
		Assert.Contains("android: trackEventUnity(Scenery chooselevel_freepack1, WonStars, level_f1_1_1, 3)", output);
		Assert.Contains("textures/levelstar3", output);

		// A second session on the same prefs file must still draw three stars and the grab-left
		// texture but no dev message, so these were kept from the first run.
		output = RunExample("tap 400 240\nwait 0.5\ntap 270 100\nwait 0.5\nscreen\nkey Escape\nwait 0.5\nkey Escape\nwait 0.5\ntap 53 140\nwait 0.5\nscreen\n", prefs);
		File.Delete(prefs);
		Assert.Contains("textures/levelstar3", output);
		Assert.Contains("textures/grableft", output);
		Assert.DoesNotContain("devmessage", output);
	}
}
