/*
 * Holds chooser and background settings plus a static level list shared by all instances.
 */
using UnityEngine;

public class ChooseLevel_Free3 : MonoBehaviour {
	public LevelScrollViewWrapper mLevelChooser;
	
	public Texture mBackgroundTexture;
	public float mBackGroundHeight;
	public float mBackGroundWidth;
	
	public static LevelList mLevelList;
	
}
