/*
 * Defines the game's editions: each EditionConfig holds display flags and an ordered list of
 * Scenario entries, and each Scenario holds an ordered list of level names, either generated from
 * a prefix and a four-wide row/column grid or set explicitly. The static constructor builds all
 * five configs once, on first use of the class, and GetEditionConfig maps a MainScript.GameEdition
 * to one of the Android configs. Level order, unlocking and next/previous lookups all go by
 * position in a scenario's name list, and DataStore star counts decide progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalSettings
{
  /// <summary>
  /// Assigned once by the static constructor; GetEditionConfig never returns the two iOS entries.
  /// </summary>
  public static EditionConfig iOSLiteVersion;
  public static EditionConfig iOSFullVersion;
  public static EditionConfig AndroidFullVersion;
  public static EditionConfig AndroidBuildingGame; // Building game
  public static EditionConfig AndroidLiteVersion;

  /// <summary>
  /// A constant false; no setting is read.
  /// </summary>
  public static bool IsTestMode()
  {
    return false;
  }

  /// <summary>
  /// Editions not named in the switch fall through to null, so callers must cope with a null
  /// config.
  /// </summary>
  public static EditionConfig GetEditionConfig(MainScript.GameEdition e)
  {
    switch (e)
    {
      case MainScript.GameEdition.CraneMissions_Lite:
        return AndroidLiteVersion;
      case MainScript.GameEdition.CraneMissions_Full:
        return AndroidFullVersion;
      case MainScript.GameEdition.BuildingGame:
        return AndroidBuildingGame;
    }

    return null;
  }

  public class EditionConfig
  {
    public bool mShowAdvertising;
    public bool mBuyMenu;
    public List<Scenario> mScenarios;
    public bool mShowMore2Come;
    public bool mPromoteFullVersion;
    public bool mShowRateButton;
    public bool mShowRateMenu;

    public EditionConfig()
    {
      mScenarios = new List<Scenario>();
    }

    // If show new levels sign is set to true then a Show new levels sign will be shown
    public void AddScenario(Scenario s, bool onlyadvertise, bool shownewlevels = false)
    {
      // Scenario is a struct, so s is a copy: the flags land on that copy, which is what gets
      // stored, and later edits to the caller's variable don't reach the list, though the copy
      // shares the same level-name list object.
      s.mOnlyAdvertise = onlyadvertise;
      s.mShowNewLevelsSign = shownewlevels;
      mScenarios.Add(s);
    }
  }

  public struct Scenario
  {
    public string mButtonTexture;
    public string mFolder;
    public string mSceneChooser;
    public bool mOnlyAdvertise;
    public bool mShowNewLevelsSign;
    public bool mShowLevelsDone;
    /// <summary>
    /// A level's ID is its index in this list, so the list order sets unlock and next/previous
    /// order; this stays null after the three-argument constructor until SetLevelFileNames is
    /// called.
    /// </summary>
    private List<string> mLevelFileNames;

    /// <summary>
    /// Leaves the name list null, so SetLevelFileNames must run before any level query, or those
    /// calls throw on the null list.
    /// </summary>
    public Scenario(string buttontexture, string folder, string scenechooser)
    {
      this.mButtonTexture = buttontexture;
      this.mFolder = folder;
      this.mSceneChooser = scenechooser;
      this.mOnlyAdvertise = false;
      this.mShowNewLevelsSign = false;
      this.mShowLevelsDone = true;
      this.mLevelFileNames = null;
    }

    public Scenario(string buttontexture, string folder, string scenechooser, string prefix, int maxrow, int maxcol)
    {
      this.mButtonTexture = buttontexture;
      this.mFolder = folder;
      this.mSceneChooser = scenechooser;
      this.mOnlyAdvertise = false;
      this.mShowNewLevelsSign = false;
      this.mShowLevelsDone = true;
      // C# requires every struct field to be assigned before an instance method like AddLevels is
      // called, and AddLevels needs a list to append to.
      mLevelFileNames = new List<string>();

      AddLevels(prefix, maxrow, maxcol);
    }

    /// <summary>
    /// Stores the caller's list reference, so later changes to that list show up in this scenario.
    /// </summary>
    public void SetLevelFileNames(List<string> levelnames)
    {
      mLevelFileNames = levelnames;
    }


    /// <summary>
    /// Appends rather than replaces, so a second call adds names numbered again from row 1, column
    /// 1.
    /// </summary>
    public void AddLevels(string prefix, int maxrow, int maxcol)
    {
      int count = GetLevelCount(maxrow, maxcol);
      for (int i = 0; i < count; i++)
        mLevelFileNames.Add(CreateLevelName(prefix, i));
    }

    public int GetLevelCount()
    {
      return mLevelFileNames.Count;
    }

    /// <summary>
    /// Rows are four levels wide, every row but the last is full, and maxcol is the size of the
    /// last row: (4, 2) gives 3 * 4 + 2 = 14 levels, (6, 4) gives 24, and maxrow 0 gives 0 whatever
    /// maxcol is, which the build scenarios use.
    /// </summary>
    static int GetLevelCount(int maxrow, int maxcol)
    {
      if (maxrow == 0)
        return 0;

      return (maxrow - 1) * 4 + maxcol;
    }

    /// <summary>
    /// Counts levels with at least one star, querying DataStore once per level.
    /// </summary>
    public int GetLevelsDone()
    {
      int count = 0;
      for (int i = 0; i < GetLevelCount(); i++)
      {
        if (DataStore.GetStars(GetLevelFileName(i)) > 0)
          count++;
      }

      return count;
    }

    /// <summary>
    /// Turns a zero-based ID into a row and column, four per row: with prefix "level_f1_", ID 5
    /// gives row 2, column 2, so "level_f1_2_2", and ID 13 gives "level_f1_4_2".
    /// </summary>
    private static string CreateLevelName(string prefix, int id)
    {
      int row = id / 4 + 1;
      int col = id % 4 + 1;
      return prefix + row + "_" + col;
    }

    public string GetLevelFileName(int id)
    {
      return mLevelFileNames[id];
    }

    /// <summary>
    /// If we have another level than the first
    /// level then we need stars in previous level
    /// </summary>
    public bool IsLevelUnlocked(string name)
    {
      int id = GetLevelIDFromName(name);

      if (id == 0)
        return true;

      // Only the immediately preceding level's stars count, so levels unlock one at a time in list
      // order.
      if (DataStore.GetStars(GetLevelFileName(id - 1)) > 0)
        return true;
      return false;
    }

    /// <summary>
    /// A linear search with case-sensitive string.Equals, returning the first match or -1; name
    /// must be non-null, since Equals is called on it.
    /// </summary>
    public int GetLevelIDFromName(string name)
    {
      for (int i = 0; i < GetLevelCount(); i++)
      {
        if (name.Equals(GetLevelFileName(i)))
          return i;
      }
      return -1;
    }

    public bool IsLastLevel(string name)
    {
      int id = GetLevelIDFromName(name);
      if (id == GetLevelCount() - 1)
        return true;
      return false;
    }

    public string GetNextLevelName(string name)
    {
      int id = GetNextLevel(name);
      if (id == -1)
        return null;
      return GetLevelFileName(id);
    }

    /// <summary>
    /// Returns -1 both for a name not in the list and for the last level: with 14 levels, ID 13
    /// gives -1 and ID 12 gives 13.
    /// </summary>
    public int GetNextLevel(string name)
    {
      int id = GetLevelIDFromName(name);
      if (id == -1)
        return -1;
      if (id + 1 >= GetLevelCount())
        return -1;
      return id + 1;
    }
    public int GetPrevLevel(string name)
    {
      int id = GetLevelIDFromName(name);

      // This test covers both the first level and an unknown name (-1).
      if (id <= 0)
        return -1;
      return id - 1;
    }
  }
  /// <summary>
  /// Android lite: free1 has 14 levels (4 rows, 2 in the last), free2 has 18, free3 has 20, pay1
  /// and pay2 have 16 each, and build has none; only free1 is added with onlyadvertise false.
  /// </summary>
  private static EditionConfig CreateEditionAndroidLite()
  {
    EditionConfig e = new EditionConfig();

    Scenario free1 = new Scenario("sceneries/free1", "Assets/cranemissions_game/scenes/freepack1", "chooselevel_freepack1", "level_f1_", 4, 2);
    e.mShowAdvertising = false;
    e.mBuyMenu = false;
    e.mShowMore2Come = false;
    e.mPromoteFullVersion = true;
    e.mShowRateButton = true;
    e.mShowRateMenu = true;

    Scenario free2 = new Scenario("sceneries/free2", "Assets/cranemissions_game/scenes/freepack2", "chooselevel_freepack2", "level_f2_", 5, 2);
    Scenario free3 = new Scenario("sceneries/free3", "Assets/cranemissions_game/scenes/freepack3", "chooselevel_freepack3", "level_f3_", 5, 4);
    Scenario pay1 = new Scenario("sceneries/pay1", "Assets/cranemissions_game/scenes/paypack1", "chooselevel_paypack1", "level_p1_", 4, 4);
    Scenario pay2 = new Scenario("sceneries/pay2", "Assets/cranemissions_game/scenes/paypack2", "chooselevel_paypack2", "level_p2_", 4, 4);
    Scenario build = new Scenario("sceneries/freebuild", "Assets/cranemissions_game/scenes/freebuild", "freebuild1", string.Empty, 0, 0);
    // Must be set before AddScenario, which stores a copy of build as it is at that call.
    build.mShowLevelsDone = false;

    e.AddScenario(free1, false, false);
    e.AddScenario(free2, true, false);
    e.AddScenario(free3, true, false);
    e.AddScenario(pay1, true, false);
    e.AddScenario(pay2, true, false);
    e.AddScenario(build, true, false);

    return e;
  }

  /// <summary>
  /// The same scenarios as the lite edition, except that free1 has 24 levels; all are added with
  /// onlyadvertise false, and pay2 carries the new-levels sign.
  /// </summary>
  private static EditionConfig CreateEditionAndroidFull()
  {
    EditionConfig e = new EditionConfig();

    Scenario free1 = new Scenario("sceneries/free1", "Assets/cranemissions_game/scenes/freepack1", "chooselevel_freepack1", "level_f1_", 6, 4);
    Scenario free2 = new Scenario("sceneries/free2", "Assets/cranemissions_game/scenes/freepack2", "chooselevel_freepack2", "level_f2_", 5, 2);
    Scenario free3 = new Scenario("sceneries/free3", "Assets/cranemissions_game/scenes/freepack3", "chooselevel_freepack3", "level_f3_", 5, 4);
    Scenario pay1 = new Scenario("sceneries/pay1", "Assets/cranemissions_game/scenes/paypack1", "chooselevel_paypack1", "level_p1_", 4, 4);
    Scenario pay2 = new Scenario("sceneries/pay2", "Assets/cranemissions_game/scenes/paypack2", "chooselevel_paypack2", "level_p2_", 4, 4);
    Scenario build = new Scenario("sceneries/freebuild", "Assets/cranemissions_game/scenes/freebuild", "freebuild1", string.Empty, 0, 0);
    build.mShowLevelsDone = false;

    e.mShowAdvertising = false;
    e.mBuyMenu = false;
    e.mShowMore2Come = true;
    e.mShowRateButton = true;
    e.mShowRateMenu = false;
    e.mPromoteFullVersion = false;

    e.AddScenario(free1, false, false);
    e.AddScenario(free2, false, false);
    e.AddScenario(free3, false, false);
    e.AddScenario(pay1, false, false);
    e.AddScenario(pay2, false, true); // this one has new NEW SIGN
    e.AddScenario(build, false, false);

    return e;
  }
  /// <summary>
  /// The same level grids as the full edition, but with the advertising and buy flags on; pay1,
  /// pay2 and build are added with onlyadvertise true, and free3 carries the new-levels sign.
  /// </summary>
  private static EditionConfig CreateEditionAndroidBuildingGame()
  {
    EditionConfig e = new EditionConfig();

    Scenario free1 = new Scenario("sceneries/free1", "Assets/cranemissions_game/scenes/freepack1", "chooselevel_freepack1", "level_f1_", 6, 4);
    Scenario free2 = new Scenario("sceneries/free2", "Assets/cranemissions_game/scenes/freepack2", "chooselevel_freepack2", "level_f2_", 5, 2);
    Scenario free3 = new Scenario("sceneries/free3", "Assets/cranemissions_game/scenes/freepack3", "chooselevel_freepack3", "level_f3_", 5, 4);
    Scenario pay1 = new Scenario("sceneries/pay1", "Assets/cranemissions_game/scenes/paypack1", "chooselevel_paypack1", "level_p1_", 4, 4);
    Scenario pay2 = new Scenario("sceneries/pay2", "Assets/cranemissions_game/scenes/paypack2", "chooselevel_paypack2", "level_p2_", 4, 4);
    Scenario build = new Scenario("sceneries/freebuild", "Assets/cranemissions_game/scenes/freebuild", "freebuild1", string.Empty, 0, 0);
    build.mShowLevelsDone = false;

    e.mShowAdvertising = true;
    e.mBuyMenu = true;
    e.mShowMore2Come = false;
    e.mShowRateButton = true;
    e.mShowRateMenu = false;
    e.mPromoteFullVersion = true;

    e.AddScenario(free1, false, false);
    e.AddScenario(free2, false, false);
    e.AddScenario(free3, false, true);  // NEW SIGN
    e.AddScenario(pay1, true, false); // ONLY ADVERTISE
    e.AddScenario(pay2, true, false); // ONLY ADVERTISE
    e.AddScenario(build, true, false); // freebuild doesn't exist in freeversion anymore, only advertise

    return e;
  }

  /// <summary>
  /// Runs once, before the first access to any static member; each factory builds its own Scenario
  /// values and name lists, so editions share no lists.
  /// </summary>
  static GlobalSettings()
  {
    iOSLiteVersion = CreateIOSLiteVersion();
    iOSFullVersion = CreateIOSFullVersion();
    AndroidFullVersion = CreateEditionAndroidFull();
    AndroidBuildingGame = CreateEditionAndroidBuildingGame();
    AndroidLiteVersion = CreateEditionAndroidLite();
  }

  /// <summary>
  /// The only edition whose scenarios use hand-written name lists rather than the grid generator.
  /// </summary>
  private static EditionConfig CreateIOSLiteVersion()
  {
    EditionConfig e = new EditionConfig();

    e.mShowAdvertising = true;
    e.mBuyMenu = false;
    e.mShowMore2Come = false;
    e.mPromoteFullVersion = true;
    e.mShowRateButton = true;
    e.mShowRateMenu = true;

    e.AddScenario(CreateIOS_Lite1(), false, false);
    e.AddScenario(CreateIOS_Lite2(), false, false);

    return e;
  }

  /// <summary>
  /// Matches the Android full edition's scenarios and flags, except that mShowRateMenu is true.
  /// </summary>
  private static EditionConfig CreateIOSFullVersion()
  {
    EditionConfig e = new EditionConfig();

    Scenario free1 = new Scenario("sceneries/free1", "Assets/cranemissions_game/scenes/freepack1", "chooselevel_freepack1", "level_f1_", 6, 4);
    Scenario free2 = new Scenario("sceneries/free2", "Assets/cranemissions_game/scenes/freepack2", "chooselevel_freepack2", "level_f2_", 5, 2);
    Scenario free3 = new Scenario("sceneries/free3", "Assets/cranemissions_game/scenes/freepack3", "chooselevel_freepack3", "level_f3_", 5, 4);
    Scenario pay1 = new Scenario("sceneries/pay1", "Assets/cranemissions_game/scenes/paypack1", "chooselevel_paypack1", "level_p1_", 4, 4);
    Scenario pay2 = new Scenario("sceneries/pay2", "Assets/cranemissions_game/scenes/paypack2", "chooselevel_paypack2", "level_p2_", 4, 4);
    Scenario build = new Scenario("sceneries/freebuild", "Assets/cranemissions_game/scenes/freebuild", "freebuild1", string.Empty, 0, 0);
    build.mShowLevelsDone = false;

    e.mShowAdvertising = false;
    e.mBuyMenu = false;
    e.mShowMore2Come = true;
    e.mShowRateButton = true;
    e.mShowRateMenu = true;
    e.mPromoteFullVersion = false;

    e.AddScenario(free1, false, false);
    e.AddScenario(free2, false, false);
    e.AddScenario(free3, false, false);
    e.AddScenario(pay1, false, false);
    e.AddScenario(pay2, false, true); // this one has new NEW SIGN
    e.AddScenario(build, false, false);

    return e;
  }

  /// <summary>
  /// The list skips grid positions (there is no level_f1_1_4 or level_f1_2_3), so order follows the
  /// list: level_f1_3_2 is followed by level_f1_3_4, which unlocks on stars in level_f1_3_2.
  /// </summary>
  private static Scenario CreateIOS_Lite1()
  {
    Scenario s = new Scenario("sceneries/free1", "Assets/cranemissions_game/scenes/freepack1", "chooselevel_freepack1");
    List<string> names = new List<string>();

    names.Add("level_f1_1_1");
    names.Add("level_f1_1_2");
    names.Add("level_f1_1_3");
    names.Add("level_f1_2_1");
    names.Add("level_f1_2_2");
    names.Add("level_f1_3_1");
    names.Add("level_f1_3_2");
    names.Add("level_f1_3_4");
    names.Add("level_f1_4_1");
    names.Add("level_f1_5_1");

    s.SetLevelFileNames(names);

    return s;
  }

  /// <summary>
  /// Three levels in the order 1_1, 1_2, 1_4, so level_f2_1_4 unlocks on stars in level_f2_1_2.
  /// </summary>
  private static Scenario CreateIOS_Lite2()
  {
    Scenario s = new Scenario("sceneries/free2", "Assets/cranemissions_game/scenes/freepack2", "chooselevel_freepack2");

    string prefix = "level_f2_";
    List<string> names = new List<string>();

    names.Add(prefix + "1_1");
    names.Add(prefix + "1_2");
    names.Add(prefix + "1_4");
    s.SetLevelFileNames(names);

    return s;
  }
}
