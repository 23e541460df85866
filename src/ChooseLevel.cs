/*
 * Level selection screen. On start it sets the time scale back to 1, registers an ad page path
 * built from the current scenario, and builds the level scroll view. Escape or the back button
 * loads the scenery chooser scene.
 */
using UnityEngine;

public class ChooseLevel : MonoBehaviour {
	
	public Texture mBackgroundTexture;
	public float mBackGroundHeight;
	public float mBackGroundWidth;	

	LevelScrollViewWrapper2 mLevelChooser;

	void Start () {
		Time.timeScale = 1.0f;
		string s = GetAdPageName();
		MainScript.SetPage(s);
		
		mLevelChooser = new LevelScrollViewWrapper2(gameObject, mBackgroundTexture, mBackGroundWidth, mBackGroundHeight);
	}
	public static string GetAdPageName() {
		return "/start/scenery/" + MainScript.GetScenario().mSceneChooser;
	}

	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) == true) {
			Application.LoadLevel(MainScript.Scene_SceneryChooser);
		}
	}
	void OnGUI () {
		MainScript.SetGUIMatrix();
		// A higher depth draws behind, so the scroll view's controls stay in front of this button.
		GUI.depth = 10;
		
		GUIStyle s = new GUIStyle();
		// The button moves down by the height of the left-side ad so the ad never covers it.
		if (GUI.Button(new Rect(10,10 + MainScript.GetLeftSideAdHeight(),60,60), MainScript.GetTextureBackButton(), s)) {
			MainScript.PlayButtonSound();
			Application.LoadLevel(MainScript.Scene_SceneryChooser);
		}
		
		MainScript.ResetGUIMatrix();
		GUI.depth = 0;
	}
}
