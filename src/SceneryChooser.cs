/*
 * Start lays out one scroll button per configured scenario in a two-column grid and maps each
 * button to its scenario index. Buttons can carry a levels-done count and a new-levels sign, and
 * an optional last button takes no clicks. A click plays the sound and then either advertises or
 * stores the scenario index and loads its chooser scene. Escape and the back button return to the
 * start screen.
 */
using UnityEngine;
using System.Collections.Generic;

// The "choosescene": one button per scenario of the edition; a tap opens the scenario's level chooser.
public class SceneryChooser : MonoBehaviour, GScrollView.ScrollButtonClickListener {
	const float ButtonWidth = 230;
	const float ButtonHeight = 110;
	const float ButtonDist = 20;
	const float ButtonsLeft = 90;
	const int ButtonsPerRow = 2;

	GScrollView mScrollView;
	/// <summary>
	/// Maps each clickable button to its index in the config's scenarios for ScrollButtonClicked.
	/// </summary>
	Dictionary<GScrollView.ScrollButton, int> mButtons = new Dictionary<GScrollView.ScrollButton, int>();

	void Start () {
		MainScript.SetPage("/start/scenery");
		mScrollView = gameObject.AddComponent<GScrollView>();

		List<GlobalSettings.Scenario> scenarios = MainScript.GetConfig().mScenarios;
		for (int i = 0; i < scenarios.Count; i++) {
			GlobalSettings.Scenario scenario = scenarios[i];
			GScrollView.ScrollButton sb = AddButton(MainScript.GetTexture(scenario.mButtonTexture), this);
			if (scenario.mShowLevelsDone) {
				GScrollView.Text text = new GScrollView.Text();
				text.mText = scenario.GetLevelsDone() + "/" + scenario.GetLevelCount();
				GUIStyle style = new GUIStyle();
				style.alignment = TextAnchor.LowerRight;
				style.font = MainScript.GetFont20();
				style.normal.textColor = Color.white;
				text.mStyle = style;
				// Lower-right text sits 10 in from the right edge and 5 up from the bottom.
				text.mRect = new Rect(0, 0, ButtonWidth - 10, ButtonHeight - 5);
				sb.mTexts.Add(text);
			}
			if (scenario.mShowNewLevelsSign) {
				sb.mImages.Add(new GScrollView.Image(new Rect(ButtonWidth - 60, -10, 70, 70), MainScript.GetTexture("newlevels")));
			}
			// Added after AddButton, so the next button's count moves it to the next grid cell.
			mButtons.Add(sb, i);
		}
		if (MainScript.GetConfig().mShowMore2Come) {
			// A null listener and no entry in mButtons make this button take no clicks; it is
			// last, so it takes the next free cell.
			AddButton(MainScript.GetTexture("more2come"), null);
		}
	}

	GScrollView.ScrollButton AddButton(Texture texture, GScrollView.ScrollButtonClickListener listener) {
		// For example, the fourth button has count 3, so x = 90 + 1 × 250 = 340 and y = 20 + 1 ×
		// 130 = 150.
		int count = mButtons.Count;
		float x = ButtonsLeft + (count % ButtonsPerRow) * (ButtonWidth + ButtonDist);
		float y = ButtonDist + (count / ButtonsPerRow) * (ButtonHeight + ButtonDist);
		return mScrollView.AddButton(new Rect(x, y, ButtonWidth, ButtonHeight), texture, listener);
	}

	public void ScrollButtonClicked(GScrollView.ScrollButton sb) {
		int id = mButtons[sb];
		GlobalSettings.Scenario scenario = MainScript.GetConfig().mScenarios[id];
		MainScript.PlayButtonSound();
		if (scenario.mOnlyAdvertise) {
			// An advertise-only scenario loads no scene and leaves the current scenario unchanged.
			MainScript.BuyCraneMissions(scenario.mSceneChooser);
			return;
		}
		// Set before the load, so the chooser scene can read which scenario is open.
		MainScript.mCurrentScenarioID = id;
		Application.LoadLevel(scenario.mSceneChooser);
	}

	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Application.LoadLevel(MainScript.Scene_StartScreen);
		}
	}

	void OnGUI () {
		MainScript.SetGUIMatrix();
		GUI.depth = 10;

		GUIStyle s = new GUIStyle();
		// Moved down by the left-side ad height, so the back button sits below any banner there.
		if (GUI.Button(new Rect(10, 10 + MainScript.GetLeftSideAdHeight(), 60, 60), MainScript.GetTextureBackButton(), s)) {
			MainScript.PlayButtonSound();
			Application.LoadLevel(MainScript.Scene_StartScreen);
		}

		MainScript.ResetGUIMatrix();
	}
}
