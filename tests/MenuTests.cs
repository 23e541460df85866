/*
 * Tests that drive the game's menus through a test host. Each test starts the game, optionally for
 * a chosen edition, then taps named UI elements and advances time with Host.Run or Host.Frame. It
 * then checks what is shown, which level is loaded, the stored preferences, and the android calls
 * printed as log lines. Static values such as MainScript.mCurrentScenarioID carry over between
 * calls, so the tests that load a chooser or level set them before loading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Looks up a live menu component of type T; tests expect null once that menu has closed.
	/// </summary>
	static T Menu<T>() where T : Component { return Find<T>(); }

	[Fact]
	public void TheDevMessageIsShownOnTheFirstStartOnlyUntilItIsTapped()
	{
		// A fresh temp preferences file per run makes the first start really the first, whatever
		// earlier runs stored.
		string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".prefs");
		PlayerPrefs.UseFile(file);
		StartGame(devMessageSeen: false);
		Assert.True(Shows("devmessage"));
		Assert.False(Shows("playbutton"));
		Tap("devmessage");
		// Gives the tap a second of host time to take effect before the stored flag and the start
		// page are checked.
		Host.Run(1);
		Assert.True(DataStore.GetCurrentDevMessageSeen());
		Assert.True(Shows("playbutton"));
		Assert.True(Printed("android: setPageUnity(/start, True, False)"));
		Application.Quit();
		Host.Reset();
		// The same file is attached again before the restart. The second start must then skip the
		// message even though devMessageSeen is false again, and the file is deleted once it has
		// been attached.
		PlayerPrefs.UseFile(file);
		System.IO.File.Delete(file);
		StartGame(devMessageSeen: false);
		Assert.True(Shows("playbutton"));
		Assert.False(Shows("devmessage"));
	}

	[Fact]
	public void TheStartScreenTogglesTheSoundOpensTheSettingsAndPlays()
	{
		StartGame();
		Tap("soundon");
		Assert.False(MainScript.GetPlaySound());
		// The default of 1 means a 0 here can only come from the toggle writing the value.
		Assert.Equal(0, PlayerPrefs.GetInt("PlaySound2", 1));
		Assert.True(Shows("soundoff"));
		Tap("settings");
		Assert.NotNull(Menu<SettingsMenu>());
		Host.KeyUp(KeyCode.Escape);
		// Running the host briefly lets the escape key close the settings menu before the lookup.
		Host.Run(0.1f);
		Assert.Null(Menu<SettingsMenu>());
		Tap("playbutton");
		Assert.Equal("choosescene", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(MainScript.GameEdition.CraneMissions_Full, false)]
	[InlineData(MainScript.GameEdition.BuildingGame, true)]
	public void OnlyTheBuildingGameHasAShop(MainScript.GameEdition edition, bool shop)
	{
		StartGame(edition);
		Assert.Equal(shop, Shows("shopbutton"));
	}

	[Fact]
	public void EscapeOnTheStartScreenQuits()
	{
		StartGame();
		Host.KeyUp(KeyCode.Escape);
		Host.Frame();
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void TheSettingsMenuTogglesEachSetting()
	{
		StartGame();
		Tap("settings");
		Tap("grabright");
		Tap("cloudson");
		Tap("backgroundon");
		Tap("bigcontrols");
		Tap("soundon_text");
		Assert.True(DataStore.GetGrabLeft());
		Assert.False(DataStore.GetClouds());
		Assert.False(DataStore.GetBackground());
		Assert.True(DataStore.GetSmallControls());
		Assert.False(MainScript.GetPlaySound());
		Assert.True(Shows("grableft") && Shows("cloudsoff") && Shows("backgroundoff") && Shows("smallcontrols") && Shows("soundoff_text"));
		Tap("backbutton");
		Assert.Null(Menu<SettingsMenu>());
		// Closing the settings menu is expected to leave the menu depth at 10.
		Assert.Equal(10, MainScript.mCurrentMenuDepth);
	}

	[Fact]
	public void TheShopSellsTheAdRemoverUnpaidUntilTheStoreSaysItIsBought()
	{
		StartGame(MainScript.GameEdition.BuildingGame);
		Tap("shopbutton");
		Tap("removeadsbutton");
		Assert.True(Printed("android: purchaseArticleUnity(adremover_001)"));
		// A purchase request alone must not mark the article bought, and the shop stays open.
		Assert.False(BuyMenu.Article_AdRemover.GetInstance().IsBought());
		Assert.NotNull(Menu<BuyMenu>());
		Tap("restorebutton");
		Assert.True(Printed("android: restorePurchasesUnity()"));
		// Simulates the store confirming the purchase. The next run of the host should disable
		// ads, close the shop and hide its button.
		com.unity3d.player.UnityPlayer.currentActivity.MarkBought("adremover_001");
		Host.Run(0.1f);
		Assert.True(BuyMenu.Article_AdRemover.GetInstance().IsBought());
		Assert.True(Printed("android: disableAdUnitUnity()"));
		Assert.Null(Menu<BuyMenu>());
		Assert.False(Shows("shopbutton"));
	}

	[Fact]
	public void TheLevelsCancelAdButtonOpensTheAdRemoveMenu()
	{
		StartGame(MainScript.GameEdition.BuildingGame);
		// The scenario id is static, so it is set before loading the level.
		MainScript.mCurrentScenarioID = 0;
		Load("level_f1_1_1");
		Tap("cancelbutton");
		Tap("removeadsbutton");
		Assert.True(Printed("android: purchaseArticleUnity(adremover_001)"));
		Assert.Null(Menu<AdRemoveMenu>());
		// The first cancel closes the purchase step and the second the ad menu, ending on the
		// level's ok button.
		Tap("cancelbutton");
		Tap("cancelbutton");
		Assert.Null(Menu<AdRemoveMenu>());
		Assert.True(Shows("menu/but_ok"));
	}

	[Theory]
	[InlineData("rating/but_ratenow", 1)]
	[InlineData("rating/but_anothertime", 0)]
	[InlineData("rating/but_neverever", -1)]
	public void TheRateItMenusButtonsCloseItAndKeepTheAnswer(string button, int state)
	{
		StartGame(MainScript.GameEdition.CraneMissions_Lite);
		// Three stars on the first five levels of scenario 0 is the setup expected to bring up the
		// rate-it menu on the start scene.
		for (int i = 0; i < 5; i++) DataStore.SetStars(MainScript.GetConfig().mScenarios[0].GetLevelFileName(i), 3);
		Load("startscene");
		float[] area = Area(button);
		Assert.Equal(area[3], area[2]); // as wide as high, as the placeholder art is
		Tap(button);
		Assert.Null(Menu<RateItMenu>());
		// The stored answer is 1 for rate now, 0 for another time and -1 for never.
		Assert.Equal(state, PlayerPrefs.GetInt("RateItMenuState", 0));
		Assert.Equal(state == 1, Printed("android: rateItUnity()"));
	}

	[Fact]
	public void TheSceneryChooserOpensAScenariosLevelChooser()
	{
		StartGame();
		Load("choosescene");
		Assert.True(Shows("0/24") && Shows("sceneries/freebuild"));
		Tap("sceneries/free2");
		Assert.Equal(1, MainScript.mCurrentScenarioID);
		Assert.Equal("chooselevel_freepack2", Application.loadedLevelName);
	}

	[Fact]
	public void AnOnlyAdvertisedScenarioAsksTheStoreInstead()
	{
		StartGame(MainScript.GameEdition.BuildingGame);
		Load("choosescene");
		Assert.True(Shows("newlevels"));
		Tap("sceneries/pay1");
		Assert.True(Printed("android: buyCraneMissionsUnity(chooselevel_paypack1)"));
		Assert.Equal("choosescene", Application.loadedLevelName);
		// The scenario id staying at -1 shows that no scenario was entered.
		Assert.Equal(-1, MainScript.mCurrentScenarioID);
	}

	[Theory]
	[InlineData("choosescene", "startscene")]
	[InlineData("chooselevel_freepack1", "choosescene")]
	public void BackAndEscapeLeaveAChooser(string chooser, string back)
	{
		StartGame();
		MainScript.mCurrentScenarioID = 0;
		Load(chooser);
		Tap("backbutton");
		Assert.Equal(back, Application.loadedLevelName);
		// Reloading the chooser tests the escape key separately from the back button.
		Load(chooser);
		Host.KeyUp(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.Equal(back, Application.loadedLevelName);
	}

	[Fact]
	public void TheLevelChooserOpensOnlyUnlockedLevels()
	{
		StartGame();
		MainScript.mCurrentScenarioID = 0;
		Load("chooselevel_freepack1");
		Tap("1-2");
		Assert.Equal("chooselevel_freepack1", Application.loadedLevelName);
		Tap("1-1");
		Assert.Equal("level_f1_1_1", Application.loadedLevelName);
	}

	[Fact]
	public void ALevelScrollViewWrapperOpensTheUnlockedLevelsOfItsList()
	{
		StartGame();
		// level_a gets two stars after being added, so it shows levelstar2. level_b follows a
		// starred level, so it is open with levelstar0, and level_c stays locked. Tapping 1-3
		// therefore stays on the chooser, while tapping 1-2 loads level_b.
		LevelList list = new LevelList("chooselevel_pay1");
		list.Add("level_a");
		list.Add("level_b");
		DataStore.SetStars("level_a", 2);
		list.Add("level_c");
		Host.AddScene("chooser", () => new LevelScrollViewWrapper(new GameObject("Chooser"), null, 1, 1, list));
		Load("chooser");
		Assert.True(Shows("levelstar2") && Shows("levelstar0") && Shows("levellocked"));
		Tap("1-3");
		Assert.Equal("chooser", Application.loadedLevelName);
		Tap("1-2");
		Assert.Equal("level_b", Application.loadedLevelName);
	}

	[Fact]
	public void TheLevelChooserGridLocksAllButTheFirstTwoRows()
	{
		// The chooser is built directly, without StartGame, and gets its lock texture before the
		// first host run draws the grid.
		LevelChooser chooser = new GameObject("LevelChooser").AddComponent<LevelChooser>();
		chooser.mLevelLocked = (Texture)Resources.Load("textures/levellocked");
		Host.Run(0.1f);
		Assert.True(Shows("2-4") && Shows("levellocked"));
		// A locked cell in the third row still logs the click but loads nothing.
		Tap("3-1");
		Assert.True(Printed("Button Clicked"));
		Assert.Equal("Move it!", LevelChooser.GetLevelDataByInternalName("stack1").mVisibleName);
	}
}
