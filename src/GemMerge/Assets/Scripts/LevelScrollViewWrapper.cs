/*
 * Two listener classes build a level-selector grid inside a GScrollView component that they add to
 * a given GameObject. Each constructor loads the lock and star textures, sizes the view and sets
 * its vertical scroll offset from the row of the last unlocked level. It then adds one button per
 * level in order. Buttons sit four to a row, are labelled row-column and are mapped to level
 * names. A click loads the scene of that name unless the level is locked and locked access is
 * disallowed. The first class reads levels and unlock state from a LevelList; the second reads
 * them from the current scenario in MainScript's config.
 */
using System.Collections.Generic;
using UnityEngine;

// Wraps a GScrollView and do the necessary setup for the Level Selector
public class LevelScrollViewWrapper : GScrollView.ScrollButtonClickListener
{
    /// <summary>
    /// Textures and mList are assigned before any AddLevel call because AddLevel reads both.
    /// </summary>
    public LevelScrollViewWrapper(GameObject gameobject, Texture background, float backgroundwidth, float backgroundheight, LevelList llist)
    {
        mList = llist;
        mLevelLocked = (Texture)Resources.Load("textures/levellocked");
        mLevelStar0 = (Texture)Resources.Load("textures/levelstar0");
        mLevelStar1 = (Texture)Resources.Load("textures/levelstar1");
        mLevelStar2 = (Texture)Resources.Load("textures/levelstar2");
        mLevelStar3 = (Texture)Resources.Load("textures/levelstar3");

        // Border distances are 22, the GUI width minus 500, and ItemDistX; background sizes are
        // fractions of the GUI height and width, e.g. 0.5 of a 1000-wide GUI gives 500.
        mScrollView = gameobject.AddComponent<GScrollView>();
        mScrollView.mBackground = background;
        float width = 500.0f;
        float sizeY = MainScript.GUIWidth() - width;
        float sizeX = ItemDistX;
        mScrollView.SetBorderDist(22.0f, sizeY, sizeX);
        mScrollView.mBackgroundHeight = backgroundheight * MainScript.GUIHeight();
        mScrollView.mBackgroundWidth = backgroundwidth * MainScript.GUIWidth();

        // After the loop levelid is the highest index whose level is unlocked, or 0 if none is.
        int levelid = 0;
        for (int i = 0; i < llist.GetCount(); ++i)
        {
            if (llist.IsLevelUnlocked(llist.GetLevelData(i).mName))
                levelid = i;
        }

        // Example: levelid 9 gives row 2, unlockrow 1, so the offset is the border distance minus
        // 130 (ItemSize 110 plus ItemDistY 20); levels 0 to 3 give unlockrow -1 and an offset of
        // border plus 130.
        int unlockrow = (levelid / ItemsPerRow);
        unlockrow -= 1;
        mScrollView.mScrollOffset.y = mScrollView.GetTopBottomBorderDist() - (ItemSize + ItemDistY) * unlockrow;

        // Order matters: AddLevel derives each grid position from how many buttons already exist,
        // so list order becomes grid order.
        for (int i = 0; i < llist.GetCount(); ++i)
        {
            AddLevel(llist.GetLevelData(i).mName);
        }
    }

    private void AddLevel(string name)
    {
        // Example: the sixth level (numbuttons 5) lands in row 1, column 1, at (125, 130),
        // labelled "2-2".
        int numbuttons = mButtons.Count;
        int row = numbuttons / ItemsPerRow;
        float posy = row * (ItemSize + ItemDistY);
        float posx = (numbuttons % ItemsPerRow) * (ItemSize + ItemDistX); // X starts on zero since the anchor is the middle of the sprite
        int stars = DataStore.GetStars(name);
        Texture backtex = GetBackTexture(stars);
        // The locked texture replaces the star texture whatever the stored star count.
        bool locked = !mList.IsLevelUnlocked(name);
        if (locked)
            backtex = mLevelLocked;
        GScrollView.ScrollButton b = mScrollView.AddButton(new Rect(posx, posy, ItemSize, ItemSize), backtex, this);
        GScrollView.Text text = new GScrollView.Text();
        text.mText = string.Empty + (numbuttons / ItemsPerRow + 1) + "-" + (numbuttons % ItemsPerRow + 1);
        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperCenter;
        // Locked labels are drawn grey at 0.7; both cases use alpha 0.8.
        float c = locked ? 0.7f : 1.0f;
        style.normal.textColor = new Color(c, c, c, 0.8f); 
        style.font = MainScript.GetFontBigDigits();
        text.mStyle = style;

        text.mRect = new Rect(-1, ItemDistX, ItemSize, ItemSize);
        b.mTexts.Add(text);
        // This mapping is the only link ScrollButtonClicked has from a button back to its level
        // name.
        mButtons.Add(b, name);
    }

    public void ScrollButtonClicked(GScrollView.ScrollButton sb)
    {
        // The indexer throws KeyNotFoundException for a button that AddLevel did not register.
        string levelname = mButtons[sb];

        // Lock state is checked again at click time, so a level unlocked after construction can be
        // opened even though it still shows the locked texture.
        if (!MainScript.AllowAccessLockedLevels() &&
            !mList.IsLevelUnlocked (levelname))
            return;

        MainScript.PlayButtonSound();

        // The level name is used directly as the scene name to load.
        Application.LoadLevel(levelname);
    }

    /// <summary>
    /// Any star count outside 0 to 3, such as -1 or 4, falls back to the zero-star texture.
    /// </summary>
    private Texture GetBackTexture(int stars)
    {
        switch (stars)
        {
            case 0: return mLevelStar0;
            case 1: return mLevelStar1;
            case 2: return mLevelStar2;
            case 3: return mLevelStar3;
            default: return mLevelStar0;
        }
    }

    /// <summary>
    /// Horizontal pitch is 125 (110 plus 15) and vertical pitch is 130 (110 plus 20).
    /// </summary>
    private const float ItemSize = 110;
    private const float ItemDistX = 15;
    private const float ItemDistY = 20;
    private const float BorderDist = 20;

    private const int ItemsPerRow = 4;
    private const int UnlockNextRow = 3;

    // We store a dictionary between the button and the level name so we don't need to re-calculate button position to level mapping on button clicks
    private Dictionary<GScrollView.ScrollButton, string> mButtons = new Dictionary<GScrollView.ScrollButton, string>();

    private Texture mLevelLocked;
    private Texture mLevelStar0;
    private Texture mLevelStar1;
    private Texture mLevelStar2;
    private Texture mLevelStar3;

    private GScrollView mScrollView;
    private LevelList mList;
}

/// <summary>
/// Same layout and click handling as LevelScrollViewWrapper, but levels and unlock state come from
/// the current scenario.
/// </summary>
public class LevelScrollViewWrapper2 : GScrollView.ScrollButtonClickListener
{
    public LevelScrollViewWrapper2(GameObject gameobject, Texture background, float backgroundwidth, float backgroundheight)
    {
        mLevelLocked = (Texture)Resources.Load("textures/levellocked");
        mLevelStar0 = (Texture)Resources.Load("textures/levelstar0");
        mLevelStar1 = (Texture)Resources.Load("textures/levelstar1");
        mLevelStar2 = (Texture)Resources.Load("textures/levelstar2");
        mLevelStar3 = (Texture)Resources.Load("textures/levelstar3");

        mScrollView = gameobject.AddComponent<GScrollView>();
        mScrollView.mBackground = background;
        float width = 500.0f;
        float sizeY = MainScript.GUIWidth() - width;
        float sizeX = ItemDistX;
        mScrollView.SetBorderDist(22.0f, sizeY, sizeX);
        mScrollView.mBackgroundHeight = backgroundheight * MainScript.GUIHeight();
        mScrollView.mBackgroundWidth = backgroundwidth * MainScript.GUIWidth();

        // The scenario is fetched once for both constructor loops; AddLevel and clicks fetch it
        // again themselves.
        GlobalSettings.Scenario scenario = GetScenario();

        int levelid = 0;
        for (int i = 0; i < scenario.GetLevelCount(); ++i)
        {
            if (scenario.IsLevelUnlocked(scenario.GetLevelFileName(i)))
                levelid = i;
        }

        int unlockrow = (levelid / ItemsPerRow);
        unlockrow -= 1;
        mScrollView.mScrollOffset.y = mScrollView.GetTopBottomBorderDist() - (ItemSize + ItemDistY) * unlockrow;

        for (int i = 0; i < scenario.GetLevelCount(); ++i)
        {
            AddLevel(scenario.GetLevelFileName(i));
        }
    }

    /// <summary>
    /// The lookup is repeated on every call, so if mCurrentScenarioID changes after construction,
    /// lock checks use the new scenario while mButtons still holds the old level names.
    /// </summary>
    private GlobalSettings.Scenario GetScenario()
    {
        return MainScript.GetConfig().mScenarios[MainScript.mCurrentScenarioID];
    }

    private void AddLevel(string name)
    {
        int numbuttons = mButtons.Count;
        int row = numbuttons / ItemsPerRow;
        float posy = row * (ItemSize + ItemDistY);
        float posx = (numbuttons % ItemsPerRow) * (ItemSize + ItemDistX); // X starts on zero since the anchor is the middle of the sprite
        int stars = DataStore.GetStars(name);
        Texture backtex = GetBackTexture(stars);
        // Unlike the constructor loops, this re-reads the scenario for each level added.
        bool locked = !GetScenario().IsLevelUnlocked(name);
        if (locked)
            backtex = mLevelLocked;
        GScrollView.ScrollButton b = mScrollView.AddButton(new Rect(posx, posy, ItemSize, ItemSize), backtex, this);
        GScrollView.Text text = new GScrollView.Text();
        text.mText = string.Empty + (numbuttons / ItemsPerRow + 1) + "-" + (numbuttons % ItemsPerRow + 1);
        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperCenter;
        float c = locked ? 0.7f : 1.0f;
        style.normal.textColor = new Color(c, c, c, 0.8f);
        style.font = MainScript.GetFontBigDigits();
        text.mStyle = style;

        text.mRect = new Rect(-1, ItemDistX, ItemSize, ItemSize);
        b.mTexts.Add(text);
        mButtons.Add(b, name);
    }

    public void ScrollButtonClicked(GScrollView.ScrollButton sb)
    {
        string levelname = mButtons[sb];
        // Lock state comes from whichever scenario is current at click time.
        GlobalSettings.Scenario scenario = GetScenario();
        if (!MainScript.AllowAccessLockedLevels() &&
            !scenario.IsLevelUnlocked(levelname))
            return;

        MainScript.PlayButtonSound();

        Application.LoadLevel(levelname);
    }

    private Texture GetBackTexture(int stars)
    {
        switch (stars)
        {
            case 0: return mLevelStar0;
            case 1: return mLevelStar1;
            case 2: return mLevelStar2;
            case 3: return mLevelStar3;
            // Out-of-range star counts show the zero-star texture here too.
            default: return mLevelStar0;
        }
    }

    private const float ItemSize = 110;
    private const float ItemDistX = 15;
    private const float ItemDistY = 20;
    private const float BorderDist = 20;

    private const int ItemsPerRow = 4;
    private const int UnlockNextRow = 3;

    // We store a dictionary between the button and the level name so we don't need to re-calculate button position to level mapping on button clicks
    private Dictionary<GScrollView.ScrollButton, string> mButtons = new Dictionary<GScrollView.ScrollButton, string>();

    private Texture mLevelLocked;
    private Texture mLevelStar0;
    private Texture mLevelStar1;
    private Texture mLevelStar2;
    private Texture mLevelStar3;

    private GScrollView mScrollView;
}
