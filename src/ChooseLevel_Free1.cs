/*
 * Only holds a level chooser and background texture settings, with no behaviour.
 */
using UnityEngine;

public class ChooseLevel_Free1 : MonoBehaviour {
	public LevelScrollViewWrapper mLevelChooser;
	
	public Texture mBackgroundTexture;
	public float mBackGroundHeight;
	public float mBackGroundWidth;
}
