/*
 * Checks what DataStore keeps between plays: a won level's stars, best time and unlocks, the
 * settings in a preferences file, when the rate-it menu is offered, and a free-build world that is
 * saved and restored. Each test plays or sets data through the GameTest helpers, then asserts on
 * DataStore, the scenario and LevelList.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataStoreTests : GameTest
{
	/// <summary>
	/// All BlockScripts for which IsMoveable holds; the tests index into it or call Single on it,
	/// so its count matters.
	/// </summary>
	static BlockScript[] Moveables()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(BlockScript)).Cast<BlockScript>().Where(b => b.IsMoveable()).ToArray();
	}

	[Fact]
	public void AWonLevelKeepsItsStarsAndBestTimeAndOpensTheNextLevel()
	{
		StartGame();
		MainScript.mCurrentScenarioID = 0;
		Load("level_f1_1_1");
		Tap("menu/but_ok");
		// Moving the first movable block to (4, 1, 0) and running for 7 seconds is expected to win
		// the level with 3 stars.
		Moveables()[0].transform.position = new Vector3(4, 1, 0);
		Host.Run(7);

		GlobalSettings.Scenario scenario = MainScript.GetScenario();
		LevelList list = new LevelList("chooselevel_freepack1");
		for (int i = 0; i < 3; i++) list.Add(scenario.GetLevelFileName(i));
		Assert.Equal(3, DataStore.GetStars("level_f1_1_1"));
		Assert.True(scenario.IsLevelUnlocked("level_f1_1_2") && list.IsLevelUnlocked("level_f1_1_2"));
		Assert.False(scenario.IsLevelUnlocked("level_f1_1_3") || list.IsLevelUnlocked("level_f1_1_3"));
		float best = DataStore.GetBestTime("level_f1_1_1");
		Assert.InRange(best, 0.1f, 5);
		Assert.Equal(float.MaxValue, DataStore.GetBestTime("level_f1_1_2"));

		// A lower star count and a slower time must not replace the record: SetBestTime returns
		// false for best + 1 and true for best - 0.1.
		DataStore.SetStars("level_f1_1_1", 1);
		Assert.False(DataStore.SetBestTime("level_f1_1_1", best + 1));
		Assert.Equal(3, DataStore.GetStars("level_f1_1_1"));
		Assert.Equal(best, DataStore.GetBestTime("level_f1_1_1"));
		Assert.True(DataStore.SetBestTime("level_f1_1_1", best - 0.1f));
	}

	[Fact]
	public void TheSettingsHaveTheirDefaultsAndAreKeptInThePreferencesFile()
	{
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		// A fresh temp file gives the defaults; reopening it after Save reads the four values
		// back, and they stay loaded after the file is deleted.
		PlayerPrefs.UseFile(file);
		Assert.False(DataStore.GetGrabLeft());
		Assert.True(DataStore.GetClouds());
		Assert.True(DataStore.GetBackground());
		Assert.False(DataStore.GetSmallControls());
		DataStore.SetGrabLeft(true);
		DataStore.SetClouds(false);
		DataStore.SetBackground(false);
		DataStore.SetSmallControls(true);
		PlayerPrefs.Save();
		PlayerPrefs.UseFile(file);
		File.Delete(file);
		Assert.True(DataStore.GetGrabLeft());
		Assert.False(DataStore.GetClouds());
		Assert.False(DataStore.GetBackground());
		Assert.True(DataStore.GetSmallControls());
	}

	[Fact]
	public void TheRateItMenuIsOfferedPastTwelveStarsUntilItIsRatedOrRefused()
	{
		StartGame(MainScript.GameEdition.CraneMissions_Lite);
		GlobalSettings.Scenario scenario = MainScript.GetConfig().mScenarios[0];
		// Four levels at 3 stars make 12, which does not show the menu; one star on a fifth level
		// makes 13, which does.
		for (int i = 0; i < 4; i++) DataStore.SetStars(scenario.GetLevelFileName(i), 3);
		Assert.False(DataStore.GetShowRateItMenu());
		DataStore.SetStars(scenario.GetLevelFileName(4), 1);
		Assert.True(DataStore.GetShowRateItMenu());
		// State -1 hides the menu; back at state 0, RateIt hides it too and prints the platform
		// call.
		DataStore.SetShowRateItMenuState(-1);
		Assert.False(DataStore.GetShowRateItMenu());
		DataStore.SetShowRateItMenuState(0);
		MainScript.RateIt();
		Assert.False(DataStore.GetShowRateItMenu());
		Assert.True(Printed("android: rateItUnity()"));
	}

	[Fact]
	public void TheFullEditionNeverOffersTheRateItMenu()
	{
		StartGame();
		GlobalSettings.Scenario scenario = MainScript.GetConfig().mScenarios[0];
		// Eight levels at 3 stars give 24, above the Lite threshold, yet the Full edition shows no
		// menu.
		for (int i = 0; i < 8; i++) DataStore.SetStars(scenario.GetLevelFileName(i), 3);
		Assert.Equal(24, DataStore.GetTotalStars());
		Assert.False(DataStore.GetShowRateItMenu());
	}

	[Fact]
	public void AFreeBuildWorldIsSavedLoadedIntoAFreshSceneAndRemovedOnRestart()
	{
		StartGame();
		MainScript.mCurrentScenarioID = 5;
		Load("freebuild1");
		Tap("menu/but_ok");
		Host.Run(0.5f);
		Moveables().Single().transform.position = new Vector3(3, 0.5f, 0);
		Host.Run(1.5f);
		Host.Pause();
		// Positions are recorded after the moved block has settled, so they can be compared with
		// the reloaded scene.
		Vector3[] saved = Moveables().Select(b => b.transform.position).ToArray();
		Load("freebuild1");
		Assert.Contains(Moveables(), b => Vector3.Distance(b.transform.position, new Vector3(3, 0.5f, 0)) < 0.1f);
		Assert.Equal(saved.Length, Moveables().Length);
		Assert.All(saved, p => Assert.Contains(Moveables(), b => Vector3.Distance(b.transform.position, p) < 0.1f));
		Assert.All(Moveables(), b => Assert.Equal("Block(Clone)", b.name));
		// Restart removes the saved world, so the scene returns with its single block at (-4,
		// 0.5).
		Tap("menu/but_ok");
		Tap("restart2");
		Host.Run(0.5f);
		Assert.Equal(new Vector3(-4, 0.5f, 0), Moveables().Single().transform.position);
	}
}
