/*
 * Holds a static table of levels with display names, scene names and index IDs, and fills a scroll
 * view with a grid of level buttons. Clicks on the buttons reach ScrollButtonClicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelChooser : MonoBehaviour,  GScrollView.ScrollButtonClickListener {
	/// <summary>
	/// One level entry. mID equals its position in mLevels.
	/// </summary>
	public class LevelData {
		public string 			mVisibleName;
		public string			mInternalName;
		public int				mID;
	}
	
	public 			Texture					mLevelLocked;
	public 			Texture					mLevelStar0;
	public 			Texture					mLevelStar1;
	public 			Texture					mLevelStar2;
	public 			Texture					mLevelStar3;
	public 			Texture					mBackgroundTexture;
	// This is all levels.
	public static 	List<LevelData> 		mLevels;
	
	public static 	string 					MenuLevel 						= "chooselevelscene";
	
					bool 					mTestIt;
					float 					mProtoTextFade;
	// Menu scroller
					Vector2 				scrollPosition;
	public			string 					longString;
	public			GScrollView 			mScrollView;
	
	Texture GetBackTexture(int stars) {
		switch (stars) {
			case 0: return mLevelStar0;
			case 1: return mLevelStar1;
			case 2: return mLevelStar2;
			case 3: return mLevelStar3;
			default: return mLevelStar0;
		}
	}
	
	/// <summary>
	/// Linear search that returns null when no level matches. name must not be null, because Equals
	/// is called on it.
	/// </summary>
	public static LevelData GetLevelDataByInternalName(string name) {
		for (int i = 0; i < mLevels.Count; i++) {
			if (name.Equals(mLevels[i].mInternalName)) {
				return mLevels[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Runs once before the type is first used. The order of the Add calls sets the IDs 0 to 15.
	/// </summary>
	static LevelChooser() {
		mLevels = new List<LevelData>();
		Add("Move it!", "stack1");
		Add("A Bridge!", "bridge1");
		Add("Turn it!", "reach1");
		Add("Small Pile", "stack2");
		Add("Stayer", "bridge2");
		Add("Easy Tower", "reach2");
		Add("Stone Intro", "reach3_stone");
		Add("Two Bridges", "bridge3");
		Add("Tower", "tower0");
		Add("Packing", "packing1");
		Add("Towerbrigde", "reach4_towerbridge");
		Add("Tilted", "stack3");
		Add("Down Bridge", "bridge4");
		Add("Triangle", "reach5");
		Add("Hard Bridge", "bridge5");
		Add("Skyscaper", "tower1");

	}

	static void Add(string visname, string internalname) {
		LevelData ld 				= new LevelData();
		ld.mVisibleName 			= visname;
		ld.mInternalName 			= internalname;
		// The count is read before adding, so IDs run 0, 1, 2 and so on and match list indices.
		ld.mID 						= mLevels.Count;
		mLevels.Add(ld);
	}
	
	public void ScrollButtonClicked(GScrollView.ScrollButton sb) {
		print("Button Clicked");
	}

	
	void Awake () {
		// Added in Awake so the view exists before Start configures it.
		mScrollView 				= gameObject.AddComponent<GScrollView>();
	}
	
	void Start () {
		float scale 				= 120;
		mScrollView.mBackground 	= mBackgroundTexture;
		int cols					= 1;
		// Starts the scroll offset one row height (scale + 20 = 140) above the view's border
		// distance.
		mScrollView.mScrollOffset.y = mScrollView.GetTopBottomBorderDist() - (scale + 20) * (cols)        ;

		// Builds 24 buttons in 4 columns and 6 rows, 140 apart. For i = 5 the button is at row 1,
		// column 1, position (140, 140), labelled "2-2".
		for (int i = 0; i < 4 * 6; ++i) {
			float y 				= (i / 4) * (scale + 20);
			float x 				= (i % 4) * (scale + 20);
			// Picks a star background at random. Random.value can equal 1, giving 4, which
			// GetBackTexture maps to the zero-star texture.
			Texture backTex 		= GetBackTexture((int)(Random.value * 4));
			
			bool levelLocked 		= false;
			// From index 8 on, buttons show the locked texture and grey text.
			if (i >= 8) {
				levelLocked 		= true;
				backTex				= mLevelLocked;
			}
			
			GScrollView.ScrollButton sb = mScrollView.AddButton(new Rect(x, y, scale, scale), backTex, this);
			GScrollView.Text t 		= new GScrollView.Text();
			t.mText 				= "" + (i / 4 + 1) + "-" + ((i % 4) + 1);

			GUIStyle st 			= new GUIStyle();
			st.alignment 			= TextAnchor.UpperCenter;
			
			float c 				= (levelLocked) ? 0.5f : 1f;

			st.normal.textColor 	= new Color(c, c, c, 0.8f);
			st.font 				= MainScript.GetFontBigDigits();
			t.mStyle 				= st;
			t.mRect 				= new Rect(0, 10, scale, scale);
			
			sb.mTexts.Add(t);
		}
	}
	
	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Application.Quit();
		}
		// The fade counts down only while mTestIt is set, and it is kept between 0 and 1.
		if (mTestIt) {
			mProtoTextFade 			-= Time.deltaTime;
		}
		mProtoTextFade 			= Mathf.Clamp01(mProtoTextFade);
	}
	
	void OnGUI() {
	}
}
