/*
 * Shows a rate-the-game prompt through immediate-mode GUI, closed by Escape or by any of its three
 * buttons. Start takes the next slot of MainScript's shared menu depth counter and pushes an ad
 * page. Exit lowers the counter and pops the page, so every way out goes through Exit to keep both
 * balanced. OnGUI draws only while this menu is the top depth.
 */
using UnityEngine;

public class RateItMenu : MonoBehaviour {
	const float MenuTransparency 	= 0.6f;
	const float MenuButtonWidth		= 65;
	int mMenuDepth;
	
	// Use this for initialization
	void Start () {
		MainScript.mCurrentMenuDepth ++;
		mMenuDepth = MainScript.mCurrentMenuDepth;
		MainScript.PushAdPage("RateItMenu");
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKeyUp(KeyCode.Escape)) {
			Exit();
		}
	}
	
	void Exit() {
		MainScript.mCurrentMenuDepth --;
		Destroy(this);
		MainScript.PopAdPage();		
	}

	void OnGUI () {
		// Another menu opened above this one raises the counter, so this one stops drawing and
		// taking clicks. Returning before SetGUIMatrix means no matrix reset is needed here.
		if (MainScript.mCurrentMenuDepth != mMenuDepth) {
			return;
		}
		// Negated so deeper menus get lower GUI.depth values, which Unity draws in front.
		GUI.depth = - MainScript.mCurrentMenuDepth;
		MainScript.SetGUIMatrix();
		GUI.color = new Color(1,1,1,1);
		
		GUIStyle s = new GUIStyle();
		s.alignment = TextAnchor.UpperLeft;
		s.font = MainScript.GetAsignFont();
		GUI.color = Color.white;
		s.normal.textColor = Color.white;
		
		string text = "If you like 101 Crane Missions help\nthis game to become more popular\nand rate it!"; 
		
		// Main Menu Frame
		Texture menu = MainScript.GetBigFrame();
		float mh = ((float)menu.height)/((float)menu.width);
		float mw = 530;
		// The frame keeps its aspect ratio at 530 wide, then its height is cut to 80%. For
		// example, a 512x256 texture gives 530*0.5*0.8 = 212.
		float mh2 = mw*mh*0.8f;
		float mx = (MainScript.GUIWidth() - mw) * 0.5f;
		float my = 40f;
		GUI.color = new Color(1,1,1, MenuTransparency);
		
		// rate it?
		GUI.DrawTexture(new Rect(mx, my, mw, mh2), menu);
		
		const float butScale = 1.25f;
		
		Texture neverever = MainScript.GetTexture("rating/but_neverever");
		Texture anothertime = MainScript.GetTexture("rating/but_anothertime");
		Texture ratenow = MainScript.GetTexture("rating/but_ratenow");
		
		int buttonHeight = 40;
		float s1 = neverever.width * buttonHeight / (float)neverever.height;
		float s2 = anothertime.width * buttonHeight / (float)anothertime.height;
		float s3 = ratenow.width * buttonHeight / (float)ratenow.height;
		// The first button row sits 35 units plus two button heights above the frame's bottom
		// edge, which leaves room for the second row below it.
		float ystart = my + mh2 - 35 - buttonHeight*2;
		
		float rightBorder = 25;
		
		GUI.color = Color.white;
		// The rate-now button is placed 225 units in from the right border and drawn 1.25 times
		// larger than the other two.
		if (GUI.Button(new Rect(mx + mw - rightBorder - 225, ystart, s3*butScale, buttonHeight*butScale), ratenow, MainScript.NoStyle)) {
			MainScript.RateIt();
			// rate it
			Exit();
		}
		
		if (GUI.Button(new Rect(mx + rightBorder, ystart, s2, buttonHeight), anothertime, MainScript.NoStyle)) {
			// another time -> no action
			Exit();
		}
		// Moves down to a second row, 9 units below the first, for the never-ever button.
		ystart += 9 + buttonHeight;
		if (GUI.Button(new Rect(mx + rightBorder, ystart, s1, buttonHeight), neverever, MainScript.NoStyle)) {
			// never ever
			DataStore.SetShowRateItMenuState(-1);
			Exit();
		}
		GUI.color = Color.white;
		
		MainScript.DrawShadowedGUILabel(new Rect(mx + 30, my+30, MainScript.GUIWidth(), 180), text, s, 2.0f);
		
		
		// Reached even after a button calls Exit, because Destroy takes effect only after the
		// current frame.
		MainScript.ResetGUIMatrix();
	}
	

}
