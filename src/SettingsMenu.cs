/*
 * Settings overlay with a column of toggle buttons for sound, grab side, clouds, background and
 * control size. Each button shows a texture chosen from the current setting and flips that setting
 * when clicked. MainScript and DataStore hold the values. Like the other menus, it raises the
 * shared menu depth in Start and draws only while it is on top. Exit, reached by Escape or the
 * back button, undoes the depth and ad page changes and removes the component.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour {
	int mMenuDepth;
	void Start () {
		MainScript.mCurrentMenuDepth ++;
		mMenuDepth = MainScript.mCurrentMenuDepth;
		MainScript.PushAdPage("SettingsMenu", true);
	}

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
		if (MainScript.mCurrentMenuDepth != mMenuDepth) {
			return;
		}
		// Lower GUI depth draws in front, so deeper menus cover the ones beneath them.
		GUI.depth = - MainScript.mCurrentMenuDepth;
		MainScript.SetGUIMatrix();
		
		GUIStyle s = new GUIStyle();
		if (GUI.Button(new Rect(10,10 + MainScript.GetLeftSideAdHeight(),60,60), MainScript.GetTextureBackButton(), s)) {
			MainScript.PlayButtonSound();
			Exit();
		}
		
		s.imagePosition = ImagePosition.ImageOnly;
		s.stretchHeight = true;
		s.stretchWidth = true;
		
		float x0 = 70;
		// Rows start at a quarter of the height and are each 13% tall with no gap. The five rows
		// end at 90% of the height.
		float y0 = MainScript.GUIHeight()*0.25f;
		float h = MainScript.GUIHeight()*0.13f;
		float inc = h;
		
		float w0 = 0;
		
		Texture2D tex_soundonoff = (Texture2D) MainScript.GetTexture(
			MainScript.GetPlaySound() ? "soundon_text" : "soundoff_text"
		);
		
		// The width keeps the texture's shape at the row height. The cast needs each texture to be
		// a Texture2D.
		w0 = tex_soundonoff.width * h / tex_soundonoff.height;
		s.normal.background = tex_soundonoff;	
		// The image is set as the style background with empty text, so it stretches to fill the
		// whole rect.
		if (GUI.Button(new Rect(x0,y0,w0,h), string.Empty, s)) {
			MainScript.SetPlaySound(!MainScript.GetPlaySound());
			MainScript.PlayButtonSound();
		}
		y0 += inc;
		
		
		Texture2D tex_grableftright = (Texture2D) MainScript.GetTexture(
			DataStore.GetGrabLeft() ? "grableft" : "grabright"
		);
		w0 = tex_grableftright.width * h / tex_grableftright.height;
		s.normal.background = tex_grableftright;
		if (GUI.Button(new Rect(x0,y0,w0,h), string.Empty, s)) {
			MainScript.PlayButtonSound();
			DataStore.SetGrabLeft(!DataStore.GetGrabLeft());
		}
		y0 += inc;	
				
		Texture2D tex_clouds = (Texture2D) MainScript.GetTexture(
			DataStore.GetClouds() ? "cloudson" : "cloudsoff" 
		);
		w0 = tex_clouds.width * h / tex_clouds.height;
		s.normal.background = tex_clouds;
		if (GUI.Button(new Rect(x0,y0,w0,h), string.Empty, s)) {
			MainScript.PlayButtonSound();
			DataStore.SetClouds(!DataStore.GetClouds());
		}
		y0 += inc;
		
		Texture2D tex_background = (Texture2D) MainScript.GetTexture(
			DataStore.GetBackground() ? "backgroundon" : "backgroundoff" 
		);
		w0 = tex_background.width * h / tex_background.height;
		s.normal.background = tex_background;
		if (GUI.Button(new Rect(x0,y0,w0,h), string.Empty, s)) {
			MainScript.PlayButtonSound();
			DataStore.SetBackground(!DataStore.GetBackground());
		}
		y0 += inc;
		
		Texture2D tex_smallcontrols = (Texture2D) MainScript.GetTexture(
			DataStore.GetSmallControls() ? "smallcontrols" : "bigcontrols" 
		);
		w0 = tex_smallcontrols.width * h / tex_smallcontrols.height;
		s.normal.background = tex_smallcontrols;
		if (GUI.Button(new Rect(x0,y0,w0,h), string.Empty, s)) {
			MainScript.PlayButtonSound();
			// Each toggle writes straight to DataStore, and the next OnGUI pass picks the texture
			// from the new value.
			DataStore.SetSmallControls(!DataStore.GetSmallControls());
		}
		y0 += inc;		
		
		MainScript.ResetGUIMatrix();
	}
}
