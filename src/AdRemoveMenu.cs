/*
 * Shows a small modal prompt with a cancel button and a remove-ads button. It stacks onto
 * MainScript's shared menu depth counter: Start raises the counter and stores the new value, OnGUI
 * draws only while that value is still the top, and Quit lowers the counter, removes this
 * component and pops the ad page that Start pushed.
 */
using UnityEngine;

public class AdRemoveMenu : MonoBehaviour {
	int mMenuDepth;
	
	// Use this for initialization
	void Start () {
		MainScript.mCurrentMenuDepth ++;
		mMenuDepth = MainScript.mCurrentMenuDepth;
		MainScript.PushAdPage("AdRemoveMenu");
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKeyUp(KeyCode.Escape)) {
			Quit();
		}
	}
	
	void Quit() {
		MainScript.mCurrentMenuDepth --;
		Destroy(this);
		MainScript.PopAdPage();		
	}

	void OnGUI () {
		// A menu opened on top of this one raises the counter, which hides this prompt until that
		// menu closes again.
		if (MainScript.mCurrentMenuDepth != mMenuDepth) {
			return;
		}
		MainScript.SetGUIMatrix();
		
		
		GUIStyle s = new GUIStyle();
		float h0 = 100;	// buy button
		
		Texture adremover = MainScript.GetTexture("removeadsbutton");
		
		
		Texture cancel = MainScript.GetTexture("cancelbutton");
		
		float w2 = 90; // cancel button
		float p = 20;
		float w1 = 250; // buy button width
		float w = w2 + p + w1;	// full width
		
		// The cancel button, the 20-unit gap and the buy button form one 360-unit row, centred on
		// screen. Each button is centred vertically on the middle line.
		float x = (MainScript.GUIWidth() - w) * 0.5f;
		float y = MainScript.GUIHeight() * 0.5f;
			
		
		if (GUI.Button (new Rect(x,y-w2*0.5f, w2, w2), cancel, s)) {
			MainScript.PlayButtonSound();
			Quit();
		}
		if (GUI.Button (new Rect(x+w2+p,y-h0*0.5f, w1, h0), adremover, s)) {
			// This only starts the store purchase. The prompt closes right away and does not wait
			// for the result.
			BuyMenu.Article_AdRemover.GetInstance().Buy();
			MainScript.PlayButtonSound();
			Quit();
		}
		
		
		MainScript.ResetGUIMatrix();
	}
}
