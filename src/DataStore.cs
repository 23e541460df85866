/*
 * Keeps the saved state in PlayerPrefs under fixed keys, with per-level keys made of a prefix plus
 * the level name. Stars and best times are only written when they improve, and flags are stored as
 * 1 or 0 ints. A free build world is stored as the XML of its moveable blocks. Loading it needs
 * BlockCreators in the scene whose mBlock prefab names match the saved names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

// The game's saved state: stars, best times, settings and the free build worlds, kept in the PlayerPrefs.
public static class DataStore {
	/// <summary>
	/// For example, a level's stars live under "Stars_" followed by its level file name.
	/// </summary>
	const string StarsKey = "Stars_";
	const string BestTimeKey = "BestTime_";
	const string GrabLeftKey = "GrabLeft";
	const string CloudsKey = "Clouds";
	const string BackgroundKey = "Background";
	const string SmallControlsKey = "SmallControls";
	const string RateItMenuKey = "RateItMenuState";
	const string DevMessageKey = "DevMessageSeen1";
	const string FreeBuildKey = "FreeBuild_";

	/// <summary>
	/// XmlSerializer reads and writes these public fields through the class's default constructor.
	/// </summary>
	public class SavedBlock {
		public string mName;
		public Vector3 mPosition;
		public Quaternion mRotation;
	}

	public static int GetStars(string level) {
		// A level never played reads 0 stars.
		return PlayerPrefs.GetInt(StarsKey + level, 0);
	}

	// only a better result is kept
	public static void SetStars(string level, int stars) {
		if (stars > GetStars(level)) {
			PlayerPrefs.SetInt(StarsKey + level, stars);
		}
	}

	public static int GetTotalStars() {
		int total = 0;
		// Sums saved stars over each level of each scenario in the current config.
		foreach (GlobalSettings.Scenario s in MainScript.GetConfig().mScenarios) {
			for (int i = 0; i < s.GetLevelCount(); i++) {
				total += GetStars(s.GetLevelFileName(i));
			}
		}
		return total;
	}

	public static float GetBestTime(string level) {
		// float.MaxValue as the default makes any first finish a record.
		return PlayerPrefs.GetFloat(BestTimeKey + level, float.MaxValue);
	}

	// returns true if the time is a new record
	public static bool SetBestTime(string level, float time) {
		// An equal time is not a record; with a best of 40, a time of 40 returns false.
		if (time >= GetBestTime(level)) {
			return false;
		}
		PlayerPrefs.SetFloat(BestTimeKey + level, time);
		return true;
	}

	static bool GetFlag(string key, bool defaultValue) {
		// Any stored value other than 1 reads false; for example, 2 gives false.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	static void SetFlag(string key, bool v) {
		PlayerPrefs.SetInt(key, v ? 1 : 0);
	}

	public static bool GetGrabLeft() { return GetFlag(GrabLeftKey, false); }
	public static void SetGrabLeft(bool v) { SetFlag(GrabLeftKey, v); }
	public static bool GetClouds() { return GetFlag(CloudsKey, true); }
	public static void SetClouds(bool v) { SetFlag(CloudsKey, v); }
	public static bool GetBackground() { return GetFlag(BackgroundKey, true); }
	public static void SetBackground(bool v) { SetFlag(BackgroundKey, v); }
	public static bool GetSmallControls() { return GetFlag(SmallControlsKey, false); }
	public static void SetSmallControls(bool v) { SetFlag(SmallControlsKey, v); }

	// 0: ask again, 1: rated, -1: never ever
	public static void SetShowRateItMenuState(int state) {
		PlayerPrefs.SetInt(RateItMenuKey, state);
	}

	public static bool GetShowRateItMenu() {
		// Needs state 0 (the default), the config's rate flag and more than 12 stars, so exactly
		// 12 is not enough.
		return PlayerPrefs.GetInt(RateItMenuKey, 0) == 0 && MainScript.GetConfig().mShowRateMenu && GetTotalStars() > 12;
	}

	public static bool GetCurrentDevMessageSeen() { return GetFlag(DevMessageKey, false); }
	public static void SetCurrentDevMessageSeen() { SetFlag(DevMessageKey, true); }

	public static void SaveFreeBuildWorld(string level) {
		List<SavedBlock> blocks = new List<SavedBlock>();
		// Only blocks with a rigidbody are saved; scenery and targets come from the scene itself.
		foreach (BlockScript b in (BlockScript[])Object.FindObjectsOfType(typeof(BlockScript))) {
			if (!b.IsMoveable()) {
				continue;
			}
			SavedBlock s = new SavedBlock();
			// "Block(Clone)" becomes "Block", so the name can match a creator's prefab name when
			// loading.
			s.mName = b.name.Replace("(Clone)", string.Empty);
			s.mPosition = b.transform.position;
			s.mRotation = b.transform.rotation;
			blocks.Add(s);
		}
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(List<SavedBlock>)).Serialize(writer, blocks);
		// Overwrites any world saved before for this level.
		PlayerPrefs.SetString(FreeBuildKey + level, writer.ToString());
	}

	// makes each saved block again from the prefab of the block creator that makes blocks of its name
	public static void LoadFreeBuildWorld(string level) {
		if (!PlayerPrefs.HasKey(FreeBuildKey + level)) {
			return;
		}
		XmlSerializer serializer = new XmlSerializer(typeof(List<SavedBlock>));
		List<SavedBlock> blocks = (List<SavedBlock>)serializer.Deserialize(new StringReader(PlayerPrefs.GetString(FreeBuildKey + level)));
		// Only creators present at this moment are searched; a saved block whose name matches no
		// creator is skipped, and the first match wins.
		BlockCreator[] creators = (BlockCreator[])Object.FindObjectsOfType(typeof(BlockCreator));
		foreach (SavedBlock s in blocks) {
			foreach (BlockCreator c in creators) {
				if (c.mBlock.name == s.mName) {
					Object.Instantiate(c.mBlock, s.mPosition, s.mRotation);
					break;
				}
			}
		}
	}

	public static void RemoveFreeBuildWorld(string level) {
		// With the key gone, LoadFreeBuildWorld creates nothing.
		PlayerPrefs.DeleteKey(FreeBuildKey + level);
	}
}
