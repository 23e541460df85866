/*
 * Draws the start menu with immediate-mode GUI and handles its buttons. Until the current
 * developer message has been marked seen, the whole screen is one message button. Tapping it
 * records the message as seen and switches to the play page, after which the message fades out
 * over the live menu. While the shared menu depth differs from the base depth, the screen draws
 * only its background and ignores input and Escape. The settings, shop and rate-it menus are
 * opened by adding their components to this object.
 */
using UnityEngine;

public class StartScreen : MonoBehaviour {
	public Texture mBackground;
	public Texture mPlayButton;
	public Texture mRateIt;
	public Texture mCreditsButton;
	bool mPlayIt;
	/// <summary>
	/// Opacity of the developer message overlay, from 0 to 1.
	/// </summary>
	float mDevMessageFade;
	// Use this for initialization
	void Start () {
		MainScript.mCurrentMenuDepth = MainScript.BaseMenuDepth;
		// A returning player starts on the play page with no overlay; otherwise the message is
		// shown at full opacity.
		if (DataStore.GetCurrentDevMessageSeen()) {
			MainScript.SetPage ("/start", true, false);
			mPlayIt = true;
			mDevMessageFade = 0.0f;
		} else {
			MainScript.SetPage ("/devmessage", false, false);
			mPlayIt = false;
			mDevMessageFade = 1.0f;
		}
		if(DataStore.GetShowRateItMenu())
		{
			gameObject.AddComponent<RateItMenu>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (MainScript.mCurrentMenuDepth != MainScript.BaseMenuDepth) {
			return;
		}
		if (Input.GetKeyUp (KeyCode.Escape) ) {
			Application.Quit ();
		}
		if (mPlayIt) {
			// Fading at 2 per second takes the overlay from 1 to 0 in half a second.
			mDevMessageFade -= Time.deltaTime * 2.0f;
		}
		mDevMessageFade = Mathf.Clamp01 (mDevMessageFade);
	}
	void OnGUI()
	{
		GUI.depth = 10;

		// Every path through OnGUI must end with ResetGUIMatrix, including the early return below.
		MainScript.SetGUIMatrix ();

		if (mBackground != null) {
			GUI.DrawTexture (new Rect (0, 0, MainScript.GUIWidth (), MainScript.GUIHeight ()), mBackground);
		}

		if (MainScript.mCurrentMenuDepth != MainScript.BaseMenuDepth) {
			MainScript.ResetGUIMatrix();
			return;
		}

		// An empty style draws only the button textures, with no default button frame.
		GUIStyle mgs = new GUIStyle ();
		if (mPlayIt) {
			Texture soundTexture = MainScript.GetPlaySound () ? MainScript.GetTextureSoundOn () : MainScript.GetTextureSoundOff ();
			float padding = 5;
			GUI.color = new Color(1, 1, 1, 1);
			// Side buttons are 60 square and stacked 65 apart below any ad space: at topOffset,
			// topOffset + 65 and topOffset + 130.
			float topOffset = 10 + MainScript.GetLeftSideAdHeight();
			if (GUI.Button (new Rect (10, topOffset + (60 + padding) * 0, 60, 60), soundTexture, mgs)) {
				MainScript.SetPlaySound(!MainScript.GetPlaySound());
				MainScript.PlayButtonSound();				
			}
			if (GUI.Button (new Rect (10, topOffset + (60 + padding) * 1, 60, 60), MainScript.GetTextureSettings (), mgs)) {
				MainScript.PlayButtonSound();
				gameObject.AddComponent<SettingsMenu>();
			}
			// The shop appears only if the config enables it, billing works, and something is
			// still left to buy.
			if (MainScript.GetConfig().mBuyMenu && MainScript.IsBillingSupported() && BuyMenu.BoughtEverything() == false)
			{
				if (GUI.Button (new Rect (10, topOffset + (60 + padding) * 2, 60, 60), MainScript.GetTextureShop (), mgs)) {
					MainScript.PlayButtonSound();
					gameObject.AddComponent<BuyMenu>();
				}
			}


			float imageWidth = 120;
			// Centres a 120 square play button.
			if (GUI.Button(new Rect(MainScript.GUIWidth() * 0.5f - imageWidth * 0.5f, MainScript.GUIHeight() * 0.5f - imageWidth * 0.5f, imageWidth, imageWidth),  mPlayButton, mgs))
			{
				MainScript.PlayButtonSound();
				Application.LoadLevel(MainScript.Scene_SceneryChooser);
			}

			float imageWidth2 = 120;
			float imageHeight2 = 50;
			if (MainScript.ShowRateIt() && GUI.Button(new Rect(20, MainScript.GUIHeight() - imageHeight2 - 5, imageWidth2, imageHeight2), mRateIt, mgs))
			{
				MainScript.PlayButtonSound();
				MainScript.RateIt();
			}

			float imageWidth3 = 140;
			float imageHeight3 = 50;
			if (mCreditsButton != null && GUI.Button(new Rect(MainScript.GUIWidth() - 20 - imageWidth3, MainScript.GUIHeight() - imageHeight3 - 5, imageWidth3, imageHeight3), mCreditsButton, mgs))
			{
				MainScript.PlayButtonSound();
				Application.LoadLevel("creditsscene");
			}


		}
		// Drawn after the buttons so the overlay covers them while fading.
		if (mDevMessageFade > 0) {
			Rect messageRect = new Rect(0, 0, MainScript.GUIWidth(), MainScript.GUIHeight());
			GUI.color = new Color(1, 1, 1, mDevMessageFade);
			// During the fade the message is only drawn; before that it is a full-screen button.
			if (mPlayIt) {
				GUI.DrawTexture(messageRect, MainScript.GetTexture("devmessage"));
			} else if (GUI.Button(messageRect, MainScript.GetTexture("devmessage"), mgs)) {
				mPlayIt = true;
				DataStore.SetCurrentDevMessageSeen();
				MainScript.SetPage("/start", true, false);
			}
		}
		MainScript.ResetGUIMatrix();
	}
}
