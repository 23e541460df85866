/*
 * Keeps an ordered list of level names whose IDs equal their list position, and answers lookups by
 * ID or by name. Name lookups resolve to an ID first, and neighbouring levels are then fetched by
 * ID; out-of-range results come back as the shared Invalid entry. Unlocking also checks DataStore
 * star counts for the preceding level.
 */
using System;
using System.Collections.Generic;

public class LevelList
{
    public LevelList(string levelselectorscene)
    {
        mLevelSelectorScene = levelselectorscene;
    }

    public static LevelData Invalid = new LevelData(-1);
    private List<LevelData> mLevels = new List<LevelData>();
    private string mLevelSelectorScene;
    public string mAdPage = string.Empty; // url that is opened when the button in the levelselector scene has been pressed

    public struct LevelData
    {
        public LevelData(int id)
        {
            mName = string.Empty;
            mID = -1;
        }

        public bool IsValid()
        {
            return mID != -1;
        }

        public string mName;
        public int mID;
    }

    public bool IsLastLevel(string levelname)
    {
        // True when the named level's ID is the final index: the third of three levels has ID 2,
        // which equals 3 - 1.
        return GetLevelDataByName(levelname).mID == mLevels.Count - 1;
    }

    public string GetSelectorScene()
    {
        return mLevelSelectorScene;
    }

    public LevelData GetLevelData(int id)
    {
        // Guards the index so that neighbour queries past either end, such as ID -1 or Count,
        // yield Invalid instead of throwing.
        if (id < 0 || id >= mLevels.Count)
            return Invalid;
        return mLevels[id];
    }

    public int GetCount()
    {
        return mLevels.Count;
    }

    public void Add(string name)
    {
        LevelData ld = new LevelData();
        ld.mName = name;
        // IDs follow insertion order, so each ID doubles as the list index that GetLevelData uses.
        ld.mID = mLevels.Count;
        mLevels.Add(ld);
    }

    public bool IsLevelUnlocked(string name)
    {
        LevelData ld = GetLevelDataByName(name);
        if (ld.mID == 0) // The first level is always unlocked (even though there exist no level with number -1)
            return true;

        LevelData prevld = GetLevelData(ld.mID - 1);
        return DataStore.GetStars(prevld.mName) > 0;    // Unlocked if previous level is cleared
    }

    public LevelData GetNextLevel(string name)
    {
        LevelData ld = GetLevelDataByName(name);
        if (ld.IsValid())
        	return GetLevelData(ld.mID + 1);
        return Invalid;
    }

    public LevelData GetPrevLevel(string name)
    {
        LevelData ld = GetLevelDataByName(name);
        if (ld.IsValid())
            return GetLevelData(ld.mID - 1);
        return Invalid;
    }

    public LevelData GetLevelDataByName(string name)
    {
        for (int i = 0; i < mLevels.Count; ++i)
        {
            // Scans linearly and returns the first match, so a duplicated name resolves to its
            // earliest level; a null name throws.
            if (name.Equals(mLevels[i].mName))
                return mLevels[i];
        }
        return Invalid;
    }
}
