/*
 * Runs one crane level: it sets the level up, reads touch or mouse input for an on-screen stick
 * and a grab button, decides when the level is won or lost, and draws the HUD and the briefing,
 * countdown, win, loss and pause panels. Update converts input into MyTouch values for
 * ProcessTouches, which steers the CraneScript and toggles the HookScript claw. FixedUpdate polls
 * IsLevelDone, which checks a different condition for each mGameMode, and after mWaitTillWon
 * seconds of success it records stars and best time. In CopyBackground mode, CreateBlockGroups
 * (called from Awake) sorts blocks by shape and depth, and UpdateMatchBackground repeatedly
 * searches for the best match between the foreground and background layouts. The flags
 * mGameStarted, mGameLost, mReallyWon and mShowPauseMenu are shared by all of these paths and
 * decide what runs, whether physics time flows and which panel OnGUI draws.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;

public class PlayerScript : MonoBehaviour {

	/// <summary>
	/// Seconds that a winning state must hold before it counts, set to 5 in Awake. OnGUI shows
	/// Ceil(mWaitTillWon - mFinishedTime) as the countdown, so after 1.2 s of success the screen
	/// shows 4.
	/// </summary>
	private float mWaitTillWon;

	/// <summary>
	/// Start sets the camera to mStartFOV. Update then moves fieldOfView toward mPlayFOV while
	/// playing, and back toward mStartFOV before the game starts or while the level is done.
	/// </summary>
	public float mStartFOV;
	public float mPlayFOV;

	/// <summary>
	/// When false, IsLevelDone fails while the claw holds or touches any block, so the player must
	/// let go for the countdown to run.
	/// </summary>
	public bool mWinWithGrabbedBlock;

	public enum GameMode{
		Reach,
		Stack,
		Connect,
		AllInside,
		SmileyInShelter,
		SmileyTouchingGreen,
		SmileyOutOfWater,
		SmileyInWater,
		FreeBuild,
		CopyBackground, // is free build with a match
	}
	/// <summary>
	/// Chooses the success test that IsLevelDone uses. CopyBackground also builds block groups in
	/// Awake and runs the layout matching in FixedUpdate. FreeBuild has no success test, and
	/// SetGameLost ignores it.
	/// </summary>
	public GameMode mGameMode;

	/// <summary>
	/// How these blocks are read depends on the mode: Reach needs every one of them in contact,
	/// Stack and Connect use the first entry as the anchor, AllInside treats them as containers,
	/// and SmileyTouchingGreen treats them as targets. An empty list makes Reach, Stack, AllInside
	/// and Connect report not done.
	/// </summary>
	public List<BlockScript> mBlocks;	// reach or place these blocks to win
	/// <summary>
	/// When false, IsLevelDone fails while any block not marked mNotNeededForWinning reports
	/// IsInWater.
	/// </summary>
	public bool mWinWithBlocksInWater;	// if this is a mission with blocks in the water, wait until they come up?

	// OneStar => Loose
	// TwoStars => Show Green
	// ThreeStars => Show Gold

	// when at the right spot in the correct time or faster, 3 star badge
	public float mOneStarTime;
	/// <summary>
	/// GetStars compares play time with strict less-than: below mThreeStarTime gives 3 stars, below
	/// mTwoStarTime gives 2, and anything else gives 1. For example, with thresholds of 30 and 60,
	/// a time of 45 gives 2 stars, and exactly 30 also gives 2.
	/// </summary>
	public float mTwoStarTime;
	public float mThreeStarTime;
	
	public Color PlayTimeColor1;
	public Color PlayTimeColor2;
	public Color LevelLostColor;
	public Color CountdownColor;
	public Color LevelWonColor;
	public Color BriefingColor;
	public Color ButtonColor;
	
	/// <summary>
	/// When set, Update places this object each frame 4 units in front of the main camera, under
	/// the screen-space stick center.
	/// </summary>
	public GameObject Joystick;
	
	/// <summary>
	/// Set by ShowPauseMenu and cleared by the back key or the continue button. While it is true,
	/// Update sets Time.timeScale to 0 and input is ignored.
	/// </summary>
	private bool mShowPauseMenu;
	/// <summary>
	/// Added in Start and played as ticking during the win countdown. Update silences it when sound
	/// is off by setting its volume to 0.
	/// </summary>
	private AudioSource mFiveClockTicks;
	/// <summary>
	/// Sum of frame durations, with each frame capped at 0.5 s. SendPlaytime reports it rounded to
	/// a whole number.
	/// </summary>
	private double mFrameTimes;
	private int mFrameCount;
	private HashSet<string> mDestroyedCreators;
	
	const float MenuButtonWidth = 65.0f;
	const float MenuTransparency = 0.6f;
	
	/// <summary>
	/// Runs before Start. It prepares the touch map and loads the control textures. For
	/// CopyBackground it builds the block groups here, so they exist before FixedUpdate first calls
	/// UpdateMatchBackground.
	/// </summary>
	void Awake(){
		mWaitTillWon = 5.0f;
		// Zero means unset. The default is at least 125 s and otherwise twice the two-star time,
		// for example mTwoStarTime 80 gives 160.
		if(mOneStarTime==0){
			mOneStarTime = Mathf.Max(125.0f, 2.0f * mTwoStarTime);
		}
		
		mTouchData = new Dictionary<int, TouchData> ();
		// -1 means no finger currently holds the stick, and every comparison with a fingerId
		// relies on that.
		mControlFingerID = -1;
		
		mTextureControlStick = (Texture)Resources.Load("textures/controlstick");
		mTextureControlMount = (Texture)Resources.Load ("textures/controlmount");		
		mTextureMagnetOn = (Texture)Resources.Load ("textures/grab");		
		mTextureMagnetOff = (Texture)Resources.Load ("textures/drop");
		
		// Logs "True" after the text when the stick texture failed to load.
		print("Loading Done"+(mTextureControlStick==null));
		
		if(mGameMode==GameMode.CopyBackground){
			CreateBlockGroups();
		}
	}
	
	
	/// <summary>
	/// OnGUI joins the entries with newlines, without a trailing one, and draws them in the
	/// briefing frame before the game starts.
	/// </summary>
	public List<string> mAssignmentText; // show this text in the briefing

	/// <summary>
	/// Unity passes true when the application goes to the background, so the game comes back with
	/// the pause menu open.
	/// </summary>
	void OnApplicationPause(bool v){
		if(v){
			ShowPauseMenu();		
		}
	}
	
	// show the pause menu and save the currently edited block pile.
	void ShowPauseMenu(){
		// Only acts while the game is running, so it never opens over the briefing, the won or
		// lost panels, or another menu. In FreeBuild, pausing also stores the current pile.
		if(IsGameRunning()){
			if(mGameMode==GameMode.FreeBuild){
				DataStore.SaveFreeBuildWorld(Application.loadedLevelName);
			}
			mShowPauseMenu = true;
		}
	}
	
	/// <summary>
	/// Builds the page path reported to MainScript.SetPage. Inside a scenario the path is prefixed
	/// with ChooseLevel.GetAdPageName(). Otherwise it starts with a slash, so level "L1" in mode
	/// "won" gives "/L1/won". The flag is passed through as SetPage's third argument.
	/// </summary>
	void SetPage(string mode, bool dontremoveads){
		string pagename = string.Empty;
		if(MainScript.mCurrentScenarioID!=-1){
			pagename = ChooseLevel.GetAdPageName() + "/" + Application.loadedLevelName + "/" + mode;
		} else {
			pagename = "/" + Application.loadedLevelName + "/" + mode;
		}
		MainScript.SetPage(pagename, true, dontremoveads);
	}
	
	/// <summary>
	/// Resets the per-level state, restores a saved FreeBuild pile, caches the claw, reports ad,
	/// cloud and background settings, and creates the tick audio source. mClaw is cached here and
	/// used later by OnPostRender, the matching code and IsLevelDone.
	/// </summary>
	void Start(){
		SetPage("start", false);
		MainScript.mCurrentMenuDepth = MainScript.BaseMenuDepth;
		
		if(mGameMode==GameMode.FreeBuild){
			DataStore.LoadFreeBuildWorld(Application.loadedLevelName);
		}
		
		// The code treats float.MaxValue as "no stored time" both here and in the win branch of
		// FixedUpdate.
		mCurrentBestTime = DataStore.GetBestTime(Application.loadedLevelName);
		
		mControlMode = ControlMode.NoTouch;
		Camera.main.fieldOfView = mStartFOV;
		
		mShowPauseMenu = false;
		
		mCurrentControlDelta = Vector3.zero;
		
		mClaw = (HookScript)FindObjectOfType(typeof(HookScript));
		MainScript.TrackEvent(GetEventKey(), Application.loadedLevelName, "Ads", BuyMenu.Article_AdRemover.GetInstance().IsBought() ? 1 : 0);
		MainScript.TrackEvent(GetEventKey(), Application.loadedLevelName, "Clouds", DataStore.GetClouds() ? 1 : 0);
		MainScript.TrackEvent(GetEventKey(), Application.loadedLevelName, "Background", DataStore.GetBackground() ? 1 : 0);
		
		mFiveClockTicks = gameObject.AddComponent<AudioSource>();
		mFiveClockTicks.clip = MainScript.GetFiveClockTickClip();
	}

	Texture mTextureMagnetOn;
	Texture mTextureMagnetOff;
	Texture mTextureControlMount;
	Texture mTextureControlStick;
	
	/// <summary>
	/// Up vector that the angle tests compare after rotating it by block rotations.
	/// </summary>
	private static Vector3 YAxis = new Vector3(0,1,0);
	/// <summary>
	/// The z = 0 plane that screen and viewport rays are projected onto.
	/// </summary>
	private static Plane GamePlane = new Plane( new Vector3(0,0,1), 0 );
	
	/// <summary>
	/// Scale factor for every on-screen control: 0.685 with small controls and 0.95 otherwise.
	/// </summary>
	private float GetControlSizeMul(){
		if(DataStore.GetSmallControls()){
			return 0.685f;
		}
		return 0.95f;
	}
	
	/// <summary>
	/// Category used for tracking events: "Scenery none" outside a scenario, otherwise the
	/// scenario's scene chooser name.
	/// </summary>
	public static string GetEventKey(){
		if(MainScript.mCurrentScenarioID==-1){
			return "Scenery none";
		} else {
			return "Scenery "+MainScript.GetScenario().mSceneChooser;
		}
	}
	
	const float MaxPlayingTime = 60.0f;
	/// <summary>
	/// Records the first loss only. Later calls, and any call in FreeBuild, return early, so the
	/// lose sound and page change happen once and mLostReason keeps the first reason.
	/// </summary>
	public void SetGameLost(LostReason r){
		if(mGameMode==GameMode.FreeBuild){
			return;
		}
		
		if(mGameLost){
			return;
		}
		SetPage("lost", true);
		
		if(MainScript.GetPlaySound()){
			AudioSource.PlayClipAtPoint(MainScript.GetLooseClip(), Vector3.zero);
		}
		
		mGameLost = true;
		mLostReason = r;
	}

	public enum LostReason
	{
		BlockDropped,
		BlockDestroyed,
		CraneDestroyed,
		SmileyDropped,
		TimeOut,
	}
	
	/// <summary>
	/// True only in Block control mode when some tracked touch holds a block on the same GameObject
	/// as rb. A null rb gives false.
	/// </summary>
	public bool IsControlled(Rigidbody rb){
		if(rb==null){
			return false;
		}
		
		if(mControlMode!=ControlMode.Block){
			return false;
		}
		
		foreach(var td in mTouchData.Values){
			if(td.mBlock!=null){
				if(td.mBlock.gameObject==rb.gameObject){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the point where the screen ray meets the z = 0 game plane.
	/// </summary>
	private Vector3 ScreenToGamePlane(Vector3 screen){
	
		float dist;
		var ray = Camera.mainCamera.ScreenPointToRay(screen);
		GamePlane.Raycast(ray, out dist );
		return ray.GetPoint(dist);
	}
	
	/// <summary>
	/// Set once by StartGame when the briefing OK button is pressed. Play time, input and camera
	/// pushing wait for it.
	/// </summary>
	private bool mGameStarted;
	private bool mNewRecord;
	/// <summary>
	/// Set only by SetGameLost. IsLevelDone returns false while it is set.
	/// </summary>
	private bool mGameLost;
	private LostReason mLostReason;
	
	// if this is set to true, player has won the level
	// and we enter the listening phase (similar to mGameLost)
	private bool mReallyWon;
	/// <summary>
	/// Real time at the win, so the star reveal in OnGUI still animates while timeScale is 0.
	/// </summary>
	private float mReallyWonTime;
	
	/// <summary>
	/// Grows by fixedDeltaTime only while the game is started and the level is neither done nor
	/// lost, so the countdown seconds are not counted.
	/// </summary>
	private float mPlayTime;
	/// <summary>
	/// Seconds spent in the done or lost state. It resets to 0 whenever neither state holds.
	/// </summary>
	private float mFinishedTime;
	private float mCurrentBestTime;
	
	private HookScript mClaw;
	
	/// <summary>
	/// Holds a score popup's text, value, position, color, animation kind and display duration. The
	/// constructor starts its timer at 0.
	/// </summary>
	private class AnimatedScore {
		public enum AnimationType
		{
			WhoopIn,
			Nothing,
		}
		
		public float mScoreShowTime;
		public int mScore;
		public float mTime;
		public Vector3 mLocation;
		public Color mColor;
		public string mExtraString;
		
		public AnimationType mAnimation;
		
		public AnimatedScore(string extrastring, int score, Vector3 location, Color color, AnimationType ani, float showtime){
			mExtraString = extrastring;
			mColor = color;
			mLocation = location;
			mScore = score;
			mTime = 0;
			mAnimation = ani;
			mScoreShowTime = showtime;
		}
	}
	
	/// <summary>
	/// Touch record that lets real touches and editor mouse clicks take the same path through
	/// ProcessTouches.
	/// </summary>
	struct MyTouch {
		public MyTouch(Touch t){
			this.fingerId = t.fingerId;
			this.position = t.position;
			this.phase = t.phase;
		}
		public MyTouch(int _fingerid, Vector3 _position, TouchPhase _phase){
			this.fingerId = _fingerid;
			this.position = _position;
			this.phase = _phase;
		}
		public readonly int fingerId;
    	public readonly Vector3 position;
    	public readonly TouchPhase phase;
	}
	
	/// <summary>
	/// Per-finger state stored in mTouchData under the finger id, used by IsControlled to find held
	/// blocks.
	/// </summary>
	struct TouchData
	{
		public BlockScript mBlock;
		public Vector3 mTouchPos;
		public Vector3	mInitialOffset;
	}
	
	private Dictionary<int, TouchData> mTouchData;
	
	public enum ControlMode 
	{
		NoTouch,
		CameraMove,
		CameraScale,
		Block
	}
	private ControlMode mControlMode;
	
	const float ReloadTime = 0.75f;
	const float ReloadWait = 0.5f;
	const float MaxControlPointDist = 0.07f;
	
	/// <summary>
	/// Seconds that CopyBackground has been continuously done. At 2 s the match helpers explode.
	/// </summary>
	private float mCopyDoneTime;
	
	
	public Vector2 mCraneMinBounding;
	public Vector2 mCraneMaxBounding;
	private Vector2 mViewPortPos;
	/// <summary>
	/// Screen position where the stick finger first landed. Moves are measured from it, not from
	/// the stick center.
	/// </summary>
	private Vector3 mControlTouchStart;
	/// <summary>
	/// Finger offset from mControlTouchStart, kept so OnGUI can draw the knob.
	/// </summary>
	private Vector3 mCurrentControlDelta;
	private int mControlFingerID;
	
	/// <summary>
	/// Viewport fractions (0 to 1). FixedUpdate pushes the camera whenever the hook leaves these
	/// bands.
	/// </summary>
	const float BorderDistX = 0.4f; 		// dons grant crane to leave the X vieport
	const float BorderDistBottom = 0.6f;	// same for Y Bottom
	const float BorderDistTop = 0.25f;	// same Y Top
		
	/// <summary>
	/// Control dimensions as fractions of the screen width, always multiplied by GetControlSizeMul.
	/// </summary>
	const float ControlSize = 0.165f;
	const float ControlStickSize = 0.075f;
	const float ControlButtonSize = 0.095f;
	const float ControlButtonDistX = 0.125f;
	const float ControlButtonY = 0.15f;
	const float ControlStickDistX = 0.165f;
	const float ControlStickCenterY = 0.165f;
	
	/// <summary>
	/// Returns the stick center in screen pixels with the origin at the bottom left. On a 1000 px
	/// wide screen at scale 0.95 this is (156.75, 156.75). With grab-left enabled the stick moves
	/// to the other side, at x = 843.25.
	/// </summary>
	Vector3 GetStickCenter(){
		var scale = GetControlSizeMul();
		var xpos = DataStore.GetGrabLeft() ? 1 - ControlStickDistX * scale : ControlStickDistX * scale;
		return new Vector3(Screen.width * xpos, Screen.width * ControlStickCenterY * scale, 0);		
	}
	
	/// <summary>
	/// The grab button is placed on the side opposite the stick, at the same height. On a 1000 px
	/// screen at scale 0.95 it sits at (881.25, 156.75), or at x = 118.75 with grab-left enabled.
	/// </summary>
	Vector3 GetGrabButtonCenter(){
		var mul = new Vector2(ControlButtonDistX, ControlStickCenterY);
		mul *= GetControlSizeMul();
		var xpos = DataStore.GetGrabLeft() ? mul.x : 1 - mul.x;
		return new Vector3(Screen.width * xpos, Screen.width * mul.y, 0);
	}
	
	void FixedUpdate(){
		if(mGameMode == GameMode.CopyBackground){
			// Runs the matching search only on steps whose frame count is a multiple of 10, so the
			// costly search is not repeated on every step.
			if((Time.frameCount % 10)==0){
				UpdateMatchBackground();
			}
			
			if(IsLevelDone()){
				mCopyDoneTime += Time.fixedDeltaTime;
				// After 2 s of continuous success, each match helper explodes once and the list is
				// emptied, so later steps find nothing to explode.
				if(mCopyDoneTime >= 2.0f){
					foreach(var helper in mMatchHelpers){
						helper.CreateExposion();
					}
					mMatchHelpers.Clear();
				}
			} else {
				mCopyDoneTime = 0;
			}
		}
		
		if(IsLevelDone() && !mReallyWon){
			// Ticking only starts within the first 0.7 s of the countdown and is stopped as soon
			// as the success condition breaks or the win is recorded.
			if(!mFiveClockTicks.isPlaying && mFinishedTime < 0.7f){
				mFiveClockTicks.Play();
			}
		} else {
			mFiveClockTicks.Stop();
		}
		
		// Once mReallyWon is set this branch always wins, so the loss and reset branches are never
		// reached after a win.
		if(mReallyWon || IsLevelDone()){
			mFinishedTime += Time.fixedDeltaTime;
			if(mFinishedTime > mWaitTillWon){
				if(!mReallyWon){
					// Everything below runs exactly once per level, because mReallyWon guards it.
					mReallyWon = true;
					mReallyWonTime = Time.realtimeSinceStartup;
					SetPage("won", true);
					
					if(MainScript.GetPlaySound()){
						if(GetStars()==3){
							AudioSource.PlayClipAtPoint(MainScript.GetWin2(), Vector3.zero);
						} else {
							AudioSource.PlayClipAtPoint(MainScript.GetWin1(), Vector3.zero);
						}
					}
					
					var levelname = Application.loadedLevelName;
					DataStore.SetStars(levelname, GetStars());
					// Read before SetBestTime overwrites the stored value, to tell whether this is
					// the first completion.
					bool firsttime = DataStore.GetBestTime(levelname) == float.MaxValue;
					mNewRecord = DataStore.SetBestTime(levelname, mPlayTime);
					PlayerPrefs.Save();
					MainScript.ExportPreferences();
					
					MainScript.TrackEvent(GetEventKey(), "WonTime", string.Empty + Application.loadedLevelName, (int)mPlayTime);
					MainScript.TrackEvent(GetEventKey(), "WonStars", string.Empty + Application.loadedLevelName, GetStars());
					
					// the first finished run is no record to celebrate
					if(firsttime){
						mNewRecord = false;
					}
				}
			}
		} else if(IsLevelLost()){
			mFinishedTime += Time.fixedDeltaTime;
		} else {
			// Resetting here restarts the countdown if success breaks. For example, a block that
			// slips away after 3 s means the next success waits the full 5 s again.
			mFinishedTime = 0;
			if(mGameStarted){
				mPlayTime += Time.fixedDeltaTime;
			}
		}
		
		// keep the hook inside the viewport by pushing the camera
		if(mGameStarted){
			var force = Vector3.zero;
			var hook = (HookScript)FindObjectOfType(typeof(HookScript));
			var vp = Camera.mainCamera.WorldToViewportPoint(hook.rigidbody.position);
			
			// The horizontal band runs from BorderDistX (0.4) to 0.6. Vertically the hook is kept
			// between 0.6 and 0.75 of the viewport height.
			if(vp.x < BorderDistX){
				force.x += -1.0f;
			}
			if(vp.x > 0.6f){
				force.x += 1.0f;
			}
			if(vp.y < BorderDistBottom){
				force.y += -1.0f;
			}
			if(vp.y > 1 - BorderDistTop){
				force.y += 1.0f;
			}
			
			if(force.magnitude > 0.01){
				force.Normalize();
				force *= 20.0f;
				Camera.mainCamera.rigidbody.AddForce(force);
			}
		}
	}
	
	/// <summary>
	/// Handles one frame of touches. A Began touch inside the stick box captures the stick, and one
	/// inside the button box toggles the claw. Moves by the captured finger set the crane
	/// controller, and its end or cancel releases it.
	/// </summary>
	void ProcessTouches(MyTouch[] touches){
	
		// No touches at all clears the stick finger, even before the game starts, so a lost end
		// event cannot leave the stick held.
		if(touches.Length==0){
			mControlFingerID = -1;
		}
		
		if(!mGameStarted){
			return;
		}
		
		var crane = (CraneScript)FindObjectOfType(typeof(CraneScript));
		
		foreach(var t in touches){
			if(t.phase == TouchPhase.Began){
			
				// si han clickat el del mig
				var dist = GetStickCenter() - t.position;

				// Square hit test using the larger axis distance. On a 1000 px screen at scale
				// 0.95, the half-side is 156.75 px.
				bool hitcontroller = Mathf.Max(Mathf.Abs(dist.x), Mathf.Abs(dist.y)) < ControlStickCenterY * Screen.width * GetControlSizeMul();

				if(hitcontroller ){
					mControlFingerID = t.fingerId;
					mControlTouchStart = t.position;
					mCurrentControlDelta = Vector3.zero;
					crane.SetControllerPos(Vector3.zero);
				}
				// si han clickat a la dreta:
				dist = GetGrabButtonCenter() - t.position;
				// The grab button box has a half-side of ControlButtonDistX * width * scale, which
				// is 118.75 px in the same example.
				bool hitGrabButton = Mathf.Max(Mathf.Abs(dist.x), Mathf.Abs(dist.y)) < (ControlButtonDistX * Screen.width * GetControlSizeMul());
				if(hitGrabButton){
					var hook = (HookScript)FindObjectOfType(typeof(HookScript));
					// Each new touch on the button flips the claw between open and closed.
					if(hook.IsClawClosed()){
						hook.OpenClaw();
					} else {
						hook.CloseClaw();
					}
				}
			} else if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled){
				if(mControlFingerID == t.fingerId){
					mControlFingerID = -1;
					mCurrentControlDelta = Vector3.zero;
					crane.SetControllerPos(Vector3.zero);
				}
			} else {
				if(mControlFingerID == t.fingerId){
					// The offset is divided by half of ControlStickCenterY * width, without the
					// size multiplier. On a 1000 px screen, dragging 165 px right gives (2, 0). No
					// clamp is applied here; only OnGUI clamps the drawn knob.
					var delta = (t.position - mControlTouchStart);
					mCurrentControlDelta = delta;
					var normdelta = delta / (Screen.width * ControlStickCenterY * 0.5f);
					crane.SetControllerPos(normdelta);
				}
			}
		}
	}
	
	/// <summary>
	/// True only during active play: briefing finished, neither lost nor won, no pause and no other
	/// menu open. Input is read only in this state.
	/// </summary>
	private bool IsGameRunning(){
		return !mShowPauseMenu && mGameStarted && !mGameLost && !mReallyWon && (MainScript.mCurrentMenuDepth==MainScript.BaseMenuDepth);
	}
	
	/// <summary>
	/// Incremented on each mouse press, so every simulated press looks like a new finger.
	/// </summary>
	private static int mSimFingerID = 0;
	/// <summary>
	/// Unlike IsGameRunning, this does not require the game to be started or not lost, so physics
	/// runs during the briefing and after a loss but stops once won.
	/// </summary>
	bool IsPhysicsSimulated(){
		return !mShowPauseMenu && !mReallyWon && (MainScript.mCurrentMenuDepth==MainScript.BaseMenuDepth);
	}
	
	/// <summary>
	/// Toggles the pause menu. Before the game starts, ShowPauseMenu does nothing and the level is
	/// left instead: FreeBuild goes to the scenery menu and other modes go to the main menu.
	/// </summary>
	void KeyBackAction(){
		if(!mShowPauseMenu){
			ShowPauseMenu();
		} else {
			mShowPauseMenu = false;
		}
		
		if(!mGameStarted){
			if(mGameMode == GameMode.FreeBuild){
				GotoSceneryMenu();
			} else {
				GotoMenu();
			}
		}
	}
	
	void Update(){
		
		// A time scale of 0 also stops FixedUpdate, so the win countdown and play time freeze
		// while paused.
		Time.timeScale = IsPhysicsSimulated() ? MainScript.GetPhysicsTimeScale() : 0;
		
		// While another menu is open, input, FOV and the joystick object are not updated.
		if(MainScript.mCurrentMenuDepth!=MainScript.BaseMenuDepth){
			return;
		}
		
		if(Joystick!=null){
		
			var center = GetStickCenter();			
			center.z = 4.0f;
			var pos = Camera.main.ScreenToWorldPoint(center);
			
			Joystick.transform.position = pos;
		}
		
		// Frame time is capped at 0.5 s, so a long stall or resume adds at most half a second.
		mFrameTimes += Time.deltaTime > 0.5f ? 0.5f : Time.deltaTime;
		mFrameCount++;
		
		mFiveClockTicks.volume = MainScript.GetPlaySound() ? 1 : 0;

		// The rate covers the full FOV range in 1.5 s. For example, from 60 to 40 the rate is 13.3
		// degrees per second, and the clamp keeps the value between the two settings in either
		// order.
		var delta = (mStartFOV - mPlayFOV)/1.5f;
		
		var current = Camera.main.fieldOfView;
		if(!mGameStarted || IsLevelDone()){
			current += delta*Time.deltaTime;
		} else {
			current -= delta*Time.deltaTime;
		}
		
		var min = Mathf.Min(mStartFOV, mPlayFOV);
		var max = Mathf.Max(mStartFOV, mPlayFOV);
		Camera.main.fieldOfView = Mathf.Clamp(current, min, max);
		
		if(Input.GetKeyUp(KeyCode.Escape)){
			KeyBackAction();
		}

		if(mGameMode == GameMode.CopyBackground){
			// Foreground blocks in the best match flash only once at least two blocks are mapped.
			bool doflash = mCurrentBestMatch!=null && mCurrentBestMatch.fmapped.Count>=2;
			
			if(mForegroundBlocks!=null){
				foreach(var fg in mForegroundBlocks){
					fg.SetBackgroundMatchFlashing(doflash && mCurrentBestMatch.fmapped.Contains(fg));
				}
			}
		}
		
		if(IsGameRunning()) {
			
			
			// In the editor, mouse button 0 is turned into Began, Moved and Ended touches, and the
			// M key toggles the claw.
			if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor){
				// use mouse input
				if(Input.GetKeyUp(KeyCode.M)){
					var hook = (HookScript)FindObjectOfType(typeof(HookScript));
					if(hook.IsClawClosed()){
						hook.OpenClaw();
					} else {
						hook.CloseClaw();
					}
				}
				
				if(Input.GetMouseButtonDown(0)){
					mSimFingerID++;
					var ts = new[]{new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Began)};
					ProcessTouches(ts);
				} else if(Input.GetMouseButtonUp(0)){
					var ts = new[]{new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Ended)};
					ProcessTouches(ts);
				} else if(Input.GetMouseButton(0)){
					var ts = new[]{new MyTouch(mSimFingerID, Input.mousePosition, TouchPhase.Moved)};
					ProcessTouches(ts);					
				} else{
					// An empty array lets ProcessTouches release a stick finger that has no mouse
					// button behind it.
					ProcessTouches(new MyTouch[]{});
				}
				
			} else {
				// copy the touches into our own touch structure
	            MyTouch[] myinputs = new MyTouch[Input.touches.Length];
	            for(int i=0; i<myinputs.Length; ++i)
	                myinputs[i] = new MyTouch(Input.touches[i]);
	            
	            ProcessTouches(myinputs);
			}			
		}
		
		// if the player has lost, we want to cancel any user interaction and control
		// of the crane...
		if(IsLevelLost() || mReallyWon){
			var crane = (CraneScript)FindObjectOfType(typeof(CraneScript));
			crane.SetControllerPos(Vector3.zero);
		}
	}
	
	/// <summary>
	/// After rendering, the grabbed block is returned to its physics position.
	/// </summary>
	void OnPostRender(){
		mClaw.ResetGrabbedBlockToPhysicsPosition();
	}

	/// <summary>
	/// Draws a quad of the given width centered on the segment, perpendicular to both the segment
	/// and the normal, with its color blending from col1 to col2. The two points must differ, or
	/// the direction normalizes to zero.
	/// </summary>
	public void DrawGLLine(Vector3 pos1, Vector3 pos2, Vector3 normal, float width, Color col1, Color col2){
		var gradient = pos2 - pos1;
		gradient.Normalize();
		
		var thick = Vector3.Cross(gradient, normal);
		var displacement = thick * width * 0.5f;

		GL.Begin(GL.QUADS);
		GL.Color(col1);
		GL.Vertex(pos1 + displacement);
		GL.Vertex(pos1 - displacement);
		GL.Color(col2);
		GL.Vertex(pos2 - displacement);
		GL.Vertex(pos2 + displacement);
        GL.End();
	}

	/// <summary>
	/// Same quad without setting colors, so the current GL color and material apply.
	/// </summary>
	public void DrawGLLine(Vector3 pos1, Vector3 pos2, Vector3 normal, float width){
		var gradient = pos2 - pos1;
		gradient.Normalize();
		
		var thick = Vector3.Cross(gradient, normal);
		var displacement = thick * width * 0.5f;

		GL.Begin(GL.QUADS);

		GL.Vertex(pos1 + displacement);
		GL.Vertex(pos1 - displacement);
		GL.Vertex(pos2 - displacement);
		GL.Vertex(pos2 + displacement);
        GL.End();
	}
	
	/// <summary>
	/// Draws a filled triangle fan of edges slices. radius1 and radius2 are the axes at angles 0
	/// and 90 degrees, so unequal axes give an ellipse and 4 edges give a quadrilateral.
	/// </summary>
	public void DrawGLCircle(Vector3 center, Vector3 radius1, Vector3 radius2, int edges){
		GL.Begin(GL.TRIANGLES);
		
		for(int i=0; i<edges; i++){
			var pvinkel = i * Mathf.PI * 2.0f / edges;
			var vinkel = (i+1) * Mathf.PI * 2.0f / edges;
			var p1 = center + radius1*Mathf.Cos(pvinkel) + radius2*Mathf.Sin(pvinkel);
			var p2 = center + radius1*Mathf.Cos(vinkel) + radius2*Mathf.Sin(vinkel);

			GL.Vertex3(center.x, center.y, center.z);
			GL.Vertex3(p2.x, p2.y, p2.z);
			GL.Vertex3(p1.x, p1.y, p1.z);
		}
		
        GL.End();
	}
	
	/// <summary>
	/// Draws the axis-aligned rectangle between corners p1 and p2 as two triangles at z = 0.
	/// </summary>
	public void DrawRect(Vector2 p1, Vector2 p2){
		GL.Begin(GL.TRIANGLES);

		GL.Vertex3(p1.x, p1.y, 0);
		GL.Vertex3(p2.x, p1.y, 0);
		GL.Vertex3(p2.x, p2.y, 0);
		GL.Vertex3(p1.x, p1.y, 0);		
		GL.Vertex3(p2.x, p2.y, 0);
		GL.Vertex3(p1.x, p2.y, 0);

        GL.End();
	}
	
	public bool IsGameStarted(){
		return mGameStarted;
	}
	
	/// <summary>
	/// Returns 0 until the win is recorded.
	/// </summary>
	public int GetStars(){
		if(!mReallyWon){
			return 0;
		}
		if(mPlayTime < mThreeStarTime){
			return 3;
		}
		if(mPlayTime < mTwoStarTime){
			return 2;
		}
		return 1;
	}
	
	public bool IsNewRecord(){
		return mNewRecord;
	}
	
	/// <summary>
	/// In FreeBuild the stored pile is deleted first; otherwise Start would load it again after the
	/// reload.
	/// </summary>
	private void Restart(){
		if(mGameMode==GameMode.FreeBuild){
			DataStore.RemoveFreeBuildWorld(Application.loadedLevelName);
		}
		SendPlaytime();
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	private void NextLevel(){
		MainScript.ConsiderFullscreenAd();
		SendPlaytime();
		var newlevel = MainScript.GetScenario().GetNextLevelName(Application.loadedLevelName);
		Application.LoadLevel(newlevel);
	}
	
	/// <summary>
	/// Outside a scenario there is always a next level.
	/// </summary>
	private bool HasNextLevel(){
		if(MainScript.mCurrentScenarioID==-1){
			return true;
		}
		return !MainScript.GetScenario().IsLastLevel(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Reports mFrameTimes rounded to a whole number, so 93.6 becomes 94.
	/// </summary>
	private void SendPlaytime(){
		var mins = Mathf.RoundToInt((float)mFrameTimes);
		MainScript.TrackEvent("Playtime", GetEventKey(), Application.loadedLevelName, mins);
	}
	/// <summary>
	/// Outside a scenario this quits the application instead of loading the chooser scene.
	/// </summary>
	private void GotoMenu(){
		
		SendPlaytime();
		
		if(MainScript.mCurrentScenarioID==-1){
			Application.Quit();
		} else {
			Application.LoadLevel(MainScript.GetScenario().mSceneChooser);
		}
	}
	private void GotoSceneryMenu(){
		SendPlaytime();
		Application.LoadLevel(MainScript.Scene_SceneryChooser);
	}
	
	/// <summary>
	/// Only acts once, so repeated OK presses do not reset play time.
	/// </summary>
	private void StartGame(){
	
		if(mGameStarted){
			return;
		}
		SetPage("playing", false);
		mGameStarted = true;
		mPlayTime = 0;
	}
	
	/// <summary>
	/// Draws the stick, knob and grab button in raw screen pixels. It then switches to MainScript's
	/// GUI matrix for the buttons and panels. The panels are chosen in the order loss, countdown,
	/// win and briefing, and the pause overlay is drawn last on top.
	/// </summary>
	public void OnGUI(){

		if(MainScript.mCurrentMenuDepth != MainScript.BaseMenuDepth){
			return;
		}

		float barheight = MainScript.GetRightSideAdHeight();
		float barheight2 = MainScript.GetLeftSideAdHeight();
		
		GUI.depth = 10;

		if(mGameStarted){
			
			GUI.color = new Color(1,1,1,0.5f);
			var sh = Screen.height;
			
			var joysize = Screen.width * ControlSize * GetControlSizeMul();
			var radsize = Screen.width * ControlStickSize * GetControlSizeMul();
			// The knob is clamped to half the mount size. On a 1000 px screen at scale 0.95 it
			// moves at most about 78 px from the center.
			var mitte = GetStickCenter() + mCurrentControlDelta;
			var cmtn = GetStickCenter();
			var cmd = mitte - cmtn;
			if(cmd.magnitude > joysize * 0.5f){
				cmd.Normalize();
				cmd *= joysize * 0.5f;
				mitte = cmtn + cmd;
			}

			var DemonstrationDuration = 4.0f;

			// GUI y runs top down while input y runs bottom up, so sh - y converts between them.
			GUI.DrawTexture( new Rect(cmtn.x - joysize, sh - cmtn.y - joysize, joysize*2, joysize*2), mTextureControlMount);
			GUI.color = new Color(1,1,1,0.7f);
			GUI.DrawTexture( new Rect(mitte.x - radsize, sh - mitte.y - radsize, radsize*2, radsize*2), mTextureControlStick);
				
			// For the first 4 s of play with no finger on the stick, a second knob traces a
			// looping path as a hint. At a play time of 1 s its offset is (0.707, -0.707), which
			// scales to about 78 px.
			if(mControlFingerID==-1 && mPlayTime<DemonstrationDuration){
				Vector3 delt = Vector3.zero;
				delt.x = Mathf.Sin(3 * mPlayTime * Mathf.PI/DemonstrationDuration);
				delt.y = Mathf.Cos(5 * mPlayTime * Mathf.PI/DemonstrationDuration);
				if(delt.magnitude>1) delt.Normalize();
				
				delt *= joysize * 0.5f;
				mitte += delt;

				GUI.color = new Color(1,1,1,0.7f);
				GUI.DrawTexture( new Rect(mitte.x - radsize, sh - mitte.y - radsize, radsize*2, radsize*2), mTextureControlStick);
				
			}
			var hook = (HookScript)FindObjectOfType(typeof(HookScript));
			var buttonsize = ControlButtonSize * Screen.width * GetControlSizeMul();
			var buttoncenter = GetGrabButtonCenter();
			
			GUI.color = new Color(1,1,1,0.5f);
			// A closed claw shows the texture loaded from "textures/drop"; an open claw shows the
			// one from "textures/grab".
			if(hook.IsClawClosed()){
				GUI.DrawTexture( new Rect(buttoncenter.x - buttonsize, sh - buttoncenter.y - buttonsize, buttonsize*2, buttonsize*2), mTextureMagnetOff);
			} else {
				GUI.DrawTexture( new Rect(buttoncenter.x - buttonsize, sh - buttoncenter.y - buttonsize, buttonsize*2, buttonsize*2), mTextureMagnetOn);
			}
		}

		GUI.color = new Color(1,1,1,1.0f);
				
		// From here on, sizes use the GUI matrix's virtual units (GUIWidth and GUIHeight), not
		// screen pixels.
		MainScript.SetGUIMatrix();
		GUI.color = ButtonColor;
		if(MainScript.IsAdShown() && MainScript.IsBillingSupported() && Application.platform != RuntimePlatform.IPhonePlayer){
			var h = MainScript.GetRightSideAdHeight() * 0.45f;
			var tex = MainScript.GetTexture("cancelbutton");
			if(GUI.Button(new Rect(MainScript.GUIWidth() - MainScript.GetAdWidth() - h * 1.1f, 0, h, h),tex, MainScript.NoStyle)){
				MainScript.PlayButtonSound();
				gameObject.AddComponent<AdRemoveMenu>();
			}
		}
		
		float xbuttonsize 		= 35;
		float pausebuttonsize 	= 35;
		float buttony = barheight2+5;
		
		// Screens narrower than 5:3, such as 4:3 (1.33), get larger buttons.
		if((float)Screen.width / (float)Screen.height < 5f/3f){
			xbuttonsize 		= 50;
			pausebuttonsize 	= 40;			
		}
		
		if(GUI.Button(new Rect(6, buttony, xbuttonsize, xbuttonsize), MainScript.GetTexturePause(), MainScript.NoStyle)){
			KeyBackAction();
		}
		
		if(GUI.Button(new Rect(6, buttony+xbuttonsize, pausebuttonsize, pausebuttonsize), MainScript.GetTexture("restart2"), MainScript.NoStyle)){
			Restart();
			MainScript.PlayButtonSound();
		}
		
		if(GUI.Button(new Rect(6, buttony+2+xbuttonsize+pausebuttonsize, pausebuttonsize, pausebuttonsize), MainScript.GetTextureSettings(), MainScript.NoStyle)){
			MainScript.PlayButtonSound();
			gameObject.AddComponent<SettingsMenu>();
		}
		
		GUI.color = Color.white;

		if(mGameStarted && mGameMode != GameMode.FreeBuild){
			var stattext = string.Format("{0:f1}", mPlayTime);
			var sty = new GUIStyle();
			sty.alignment = TextAnchor.UpperRight;
			
			sty.font = MainScript.GetFont20();
			sty.normal.textColor = PlayTimeColor1;
			float starty = 10 + barheight;

			MainScript.DrawShadowedGUILabel(new Rect(400,starty,190,60), stattext, sty, 0.7f);
			
			sty.font = MainScript.GetFont15();
			starty+=8;
			var addtext = string.Empty;
			
			// Shows the time left for the best star count still reachable. With a three-star time
			// of 30 and a play time of 12.4, it shows "3 Stars: 17.6"; past the two-star time it
			// shows nothing.
			if(mPlayTime<mThreeStarTime){
				addtext+=string.Format("\n3 Stars: {0:f1}", mThreeStarTime - mPlayTime);
			} else if(mPlayTime<mTwoStarTime){
				addtext+=string.Format("\n2 Stars: {0:f1}", mTwoStarTime - mPlayTime);
			}
			
			// Shown only when a best time exists and is still beatable.
			if(mCurrentBestTime!=float.MaxValue && mPlayTime<mCurrentBestTime){
				addtext+=string.Format("\nNew Record: {0:f1}", mCurrentBestTime - mPlayTime);
			}
			if( MainScript.ShowFPS() ){
				addtext+="\nFPS: " + Time.timeScale/Time.smoothDeltaTime + " T" + Application.targetFrameRate;
			}
			sty.normal.textColor = PlayTimeColor2;
			MainScript.DrawShadowedGUILabel(new Rect(400,starty,190,90), addtext, sty, 0.7f);
		}
		
		if(IsLevelLost()){
		
			GUI.color = Color.white;
			
			var sty = new GUIStyle();
			sty.alignment = TextAnchor.MiddleCenter;
			sty.font = MainScript.GetFontBigDigits();
			sty.normal.textColor = LevelLostColor;
			
			var text = string.Empty;
			
			switch(mLostReason){
			case LostReason.BlockDestroyed:
				text = "Block destroyed!";
				break;
			case LostReason.BlockDropped:
				text = "Block dropped!";
				break;
			case LostReason.SmileyDropped:
				text = "Smiley fell!";
				break;
			case LostReason.CraneDestroyed:
				text = "Crane destroyed!";
				break;
			case LostReason.TimeOut:
				text = "Out of Time!";
				break;				
			}
			
			var bframe = MainScript.GetBigFrame();
			float ratio = (float)bframe.height / (float)bframe.width;
			const float frameSize = 400;
			var b1w = frameSize;
			var b1h = b1w * ratio;
			b1h *= 0.7f;
			var b1x = (MainScript.GUIWidth() - frameSize)*0.5f;
			var b1y = Mathf.Max(barheight2,barheight) + 20;
			
			GUI.color = new Color(1,1,1,MenuTransparency);
			GUI.DrawTexture( new Rect((MainScript.GUIWidth() - frameSize)*0.5f, b1y, frameSize,b1h), bframe);
			
			GUI.color = Color.white;
			
			sty.normal.textColor = LevelLostColor;

			MainScript.DrawShadowedGUILabel(new Rect(b1x,b1y,frameSize, b1h*0.75f),text, sty, 2.0f);
			
			GUI.color = new Color(1,1,1,MenuTransparency);
			
			var retrybutton = MainScript.GetRetryButton();
			var menubutton = MainScript.GetMenuButton();

			const float buttonwidth = MenuButtonWidth;
			
			float h  = buttonwidth / menubutton.width * menubutton.height;
			float b  = buttonwidth * 0.25f;
			// The buttons sit b above the bottom edge of the frame, and the two buttons plus gap b
			// are centered horizontally.
			float by = b1y + b1h+ - b - h;
			float bx = b1x + (frameSize - b - buttonwidth*2)*0.5f;
			
			GUI.color = Color.white;
			if(GUI.Button(new Rect(bx, by, buttonwidth, h), retrybutton, MainScript.NoStyle)){
				Restart();
			}
			bx += b+buttonwidth;
			if(GUI.Button(new Rect(bx, by, buttonwidth, h), menubutton, MainScript.NoStyle)){
				GotoMenu();
			}
		
		} else if(!mReallyWon && IsLevelDone()){
			var sty = new GUIStyle();
			sty.alignment = TextAnchor.MiddleCenter;
			sty.font = MainScript.GetFontBigDigits();
			sty.normal.textColor = CountdownColor;
			
			MainScript.DrawShadowedGUILabel(
				new Rect(0,0,MainScript.GUIWidth(),MainScript.GUIHeight()), 
				string.Empty + Mathf.Ceil(mWaitTillWon - mFinishedTime), sty, 1.0f);
		} else if(mReallyWon){
		
			// might not have a next level:
			var nextlevel = HasNextLevel();	
		
			var bframe = MainScript.GetBigFrame();
			float ratio = (float)bframe.height / (float)bframe.width;
			const float frameSize = 400;
			var b1w = frameSize;
			var b1h = b1w * ratio;
			var b1x = (MainScript.GUIWidth() - frameSize)*0.5f;
			var b1y = Mathf.Max(barheight, barheight2) + 20;
			
			GUI.color = new Color(1,1,1,MenuTransparency);
			GUI.DrawTexture( new Rect((MainScript.GUIWidth() - frameSize)*0.5f, b1y, frameSize,b1h), bframe);
			
			GUI.color = Color.white;
			
			GUI.color = new Color(1,1,1,MenuTransparency);

			var retrybutton = MainScript.GetRetryButton();
			var menubutton = MainScript.GetMenuButton();
			var nextbutton = MainScript.GetNextButton();
			var ratebutton = MainScript.GetRateItButton();
			var buygame = MainScript.GetTexture("rating/but_buygame");

			float buttonwidth = MenuButtonWidth;
			
			float h  = buttonwidth / menubutton.width * menubutton.height;
			float b  = buttonwidth * 0.25f;
			
			// Width of the rate button when scaled to height h.
			float hr  = h / ratebutton.height * ratebutton.width;
			
			float by = b1y + b1h+ - b - h;
			float rowwidth = b*2 + buttonwidth*2;
			
			// The row width gets a third slot for the next-level button, or for the rate or buy
			// button, so the row stays centered.
			if(nextlevel){
				rowwidth += buttonwidth;
			} else if(MainScript.GetConfig().mShowRateButton || MainScript.GetConfig().mPromoteFullVersion){
				rowwidth += hr;
			}
			
			float bx = b1x + (frameSize - rowwidth)*0.5f;
			
			GUI.color = Color.white;
			if(GUI.Button(new Rect(bx, by, buttonwidth, h), menubutton, MainScript.NoStyle)){
				if(nextlevel){
					GotoMenu();
				} else {
					GotoSceneryMenu();
				}
			}
			bx += b+buttonwidth;
			if(GUI.Button(new Rect(bx, by, buttonwidth, h), retrybutton, MainScript.NoStyle)){
				Restart();
			}
			bx += b+buttonwidth;
			if(nextlevel){
				if(GUI.Button(new Rect(bx, by, buttonwidth, h), nextbutton, MainScript.NoStyle)){
					NextLevel();
				}
			} else if(MainScript.GetConfig().mPromoteFullVersion){
				if(GUI.Button(new Rect(bx-10, by+ 5, buygame.width*buygame.height / h , h), buygame, MainScript.NoStyle)){
					MainScript.BuyCraneMissions(MainScript.GetScenario().mSceneChooser);
				}
			} else if(MainScript.GetConfig().mShowRateButton){
				if(GUI.Button(new Rect(bx, by, hr, h), ratebutton, MainScript.NoStyle)){
					MainScript.RateIt();
				}
			}
			
			const float starsize = 30;
			
			// show stars:
			var star = MainScript.GetTextureNewRecord();
			var newsize = starsize;
			var r = newsize / star.height * star.width;
			
			var starstarty = b1y + 25;
						
			// One more star is revealed every 0.63 s of real time after the win. At 1.5 s, 1 + 2 =
			// 3 stars are visible.
			var starposy = 1 + (int)((Time.realtimeSinceStartup - mReallyWonTime) / 0.63f);
			
			var newrecord = MainScript.GetTextureBigStar();
			buttonwidth = 95;
			h = buttonwidth / newrecord.width * newrecord.height;
			
			var ybuttontop = starstarty + newsize + 20;
			
			b = buttonwidth * 0.10f;
			
			bx = b1x + (frameSize - (buttonwidth*3 + b*2))*0.5f;
			
			int mystars = GetStars();
			
			for(int i=0; i<Mathf.Min(mystars,starposy); i++){
				GUI.DrawTexture( new Rect(bx, ybuttontop, buttonwidth,h), newrecord);
				bx += buttonwidth + b;
			}
			
			// The new-record badge appears only after all earned stars have been revealed.
			if(IsNewRecord() && starposy>mystars){
				GUI.DrawTexture( new Rect(b1x+(frameSize-r)*0.5f, starstarty, r, newsize), star);
			}
		} else if(!mGameStarted){
			GUI.color = new Color(1,1,1,1.0f);
			var sty = new GUIStyle();
			sty.alignment = TextAnchor.UpperLeft;
			sty.font = MainScript.GetAsignFont();
			GUI.color = Color.white;
			sty.normal.textColor = BriefingColor;
			var first = true;
			var toshow = string.Empty;
			foreach(var s in mAssignmentText){
				if(first){
					toshow += s;
				} else {
					toshow += "\n" + s;
				}
				first = false;
			}
			
			var bframe = MainScript.GetBigFrame();
			float ratio = (float)bframe.height / (float)bframe.width;
			const float frameSize = 420;
			var b1w = frameSize;
			var b1h = b1w * ratio * 0.8f;
			var b1x = (MainScript.GUIWidth() - frameSize)*0.5f;
			var b1y = Mathf.Max(barheight,barheight2) + 20;
			
			GUI.color = new Color(1,1,1,MenuTransparency);
			GUI.DrawTexture( new Rect(b1x, b1y, frameSize,b1h), bframe);
			
			var okbutton = MainScript.GetOKButton();
			ratio = (float)okbutton.height / (float)okbutton.width;
			float okw = MenuButtonWidth;
			float okh = okw * ratio;
			
			if(GUI.Button(new Rect(b1x+frameSize - MenuButtonWidth - 30, b1y + b1h - okh - 30, 	
				MenuButtonWidth, okh), okbutton, MainScript.NoStyle)){
				
				if(MainScript.GetPlaySound()){
					AudioSource.PlayClipAtPoint(MainScript.GetPauseContinueClip(), Vector3.zero, 1);
				}
				
				// Starting the game also makes Update narrow the FOV toward mPlayFOV.
				StartGame();
			}
			
			GUI.color = Color.white;
			
			MainScript.DrawShadowedGUILabel(new Rect(b1x+20, b1y+20,MainScript.GUIWidth(), 180),toshow, sty, 2.0f);
		}
		
		// Drawn after the other panels so it covers them, with a 40% black backdrop. It is not
		// shown after a win or loss.
		if(mShowPauseMenu && !mReallyWon && !IsLevelLost()){
			var pausebutton = MainScript.GetMenuButton();
			
			var pausebutton2 = MainScript.GetTexture("menu/soundoff2");
			if(MainScript.GetPlaySound()){
				pausebutton2 = MainScript.GetTexture("menu/soundon2");
			}
			
			var pausebutton3 = MainScript.GetContinueButton();
			var frame = MainScript.GetSmallFrame();
			
			float buttonwidth = 50.0f;
			float bb  = buttonwidth * 0.25f;
			
			float ratio = (float)pausebutton.height / (float)pausebutton.width;
			float h  = buttonwidth * ratio;
			
			
			float ratio1 = (float)frame.height / (float)frame.width;
			float h1  = h * 1.4f;
			float w1 = h1 / ratio1;
			
			float b1x = (MainScript.GUIWidth() - w1)*0.5f;
			
			var b1y = Mathf.Max(barheight,barheight2);
			
			var b1yy = (MainScript.GUIHeight() - b1y -h1) * 0.5f;
			
			GUI.color = new Color(1,1,1,0.4f);
			
			GUI.DrawTexture( new Rect(0, 0, MainScript.GUIWidth(),MainScript.GUIHeight()), MainScript.GetTextureBlack() );
			GUI.color = new Color(1,1,1,MenuTransparency);
			GUI.DrawTexture( new Rect(b1x, b1yy, w1,h1), frame);
			
			float bx = b1x + w1 * 0.5f - ((buttonwidth*3 + bb*2) * 0.5f);
			float by = b1yy + (h1 - h) * 0.5f+2;
			
			GUI.color = Color.white;
			if(GUI.Button(new Rect(bx, by, buttonwidth,h), pausebutton, MainScript.NoStyle)){
			
				if(mGameMode == GameMode.FreeBuild){
					GotoSceneryMenu();
				} else {
					GotoMenu();
				}
			}
			bx += buttonwidth + bb;
			if(GUI.Button(new Rect(bx, by, buttonwidth,h), pausebutton2, MainScript.NoStyle)){
				MainScript.SetPlaySound( !MainScript.GetPlaySound() );
			}
			bx += buttonwidth + bb;
			if(GUI.Button(new Rect(bx, by, buttonwidth,h), pausebutton3, MainScript.NoStyle)){
				mShowPauseMenu = false;
			}			
		}
		MainScript.ResetGUIMatrix();
	}
	
	/// <summary>
	/// True only when every listed block reports contact; an empty list gives false.
	/// </summary>
	private bool ReachDone(){
	
		if(mBlocks.Count==0){
			return false;
		}
		
		foreach(var b in mBlocks){
			if(!b.HasContact()){			
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Every moveable block that is needed for winning must be connected to the first listed block.
	/// </summary>
	private bool StackDone(){
		var allblocks = (BlockScript[]) FindObjectsOfType(typeof(BlockScript));
	
		if(mBlocks.Count==0){
			return false;
		}
	
		var first = mBlocks[0];
		bool result = true;
		
		foreach( var b in allblocks){
			if(!b.IsMoveable()){
				continue;
			}
			if(b.mNotNeededForWinning){
				continue;
			}
			if(!b.IsConnectedTo(first)){
				result = false;
			}
		}

		return result;
	}
	
	private void UpdateContactGlow(){
	}
	
	/// <summary>
	/// Recursive shape comparison: the local scales must match within 0.01, both must share the
	/// same mesh or both lack a MeshFilter, and the children must match in the same order.
	/// </summary>
	private bool IsOfSameType(Transform b1, Transform b2){
		
		if(Vector3.Distance(b1.transform.localScale, b2.transform.localScale) > 0.01f){
			return false;
		}
		
		var f1 = b1.GetComponent<MeshFilter>();
		var f2 = b2.GetComponent<MeshFilter>();
		
		if((f1 == null) != (f2 == null)){
			return false;
		}
		if(f1 != null && f2 != null && f1.sharedMesh != f2.sharedMesh){
			return false;
		}
		
		if(b1.childCount != b2.childCount){
			return false;
		}
		
		for(int i=0; i<b1.childCount; i++){
			if(!IsOfSameType( b1.GetChild(i), b2.GetChild(i))){
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Blocks of one shape, split into background and foreground.
	/// </summary>
	private class BlockGroup{
		public List<BlockScript> mBackgroundBlocks = new List<BlockScript>();
		public List<BlockScript> mForegroundBlocks = new List<BlockScript>();
	}
	
	public class BlockTreeBranch{
		public BlockScript mBlock;
		public BlockScript mCurrentBestMap;
		public List<BlockTreeBranch> Childs = new List<BlockTreeBranch>();		
	}
	
	private List<BlockScript> mBackgroundBlocks;
	private List<BlockScript> mForegroundBlocks;
	private List<BlockScript> mMatchHelpers;
	
	/// <summary>
	/// A background block and its 2D offset from a bottom reference block; the z component is
	/// dropped.
	/// </summary>
	private class BlockDistance{
		public BlockScript block;
		public Vector2 distance;
		public BlockDistance(BlockScript b, Vector2 d){
			block = b;
			distance = d;
		}
	}
	
	private List<BlockGroup> mBlockGroups;
	/// <summary>
	/// Maps each non-helper block with a Rigidbody to its index in mBlockGroups.
	/// </summary>
	private Dictionary<BlockScript, int> mBlock2Group;
	
	/// <summary>
	/// One matching attempt that pairs a bottom background block with a foreground block. fmapped
	/// holds the foreground blocks matched so far, starting with that block, and listidx marks
	/// progress through distlist. The score is simply the number of mapped blocks.
	/// </summary>
	private class TryMatchState{
		public HashSet<BlockScript> fmapped = new HashSet<BlockScript>();
		public List<BlockDistance> distlist;
		public BlockScript backblock;
		public BlockScript frontblock;
		public int listidx;
		public TryMatchState(BlockScript bb, BlockScript fb, List<BlockDistance> backdistlist){
			backblock = bb;
			frontblock = fb;
			distlist = backdistlist;
			fmapped.Add(fb);
		}
		
		public void Reset(){
			fmapped.Clear();
			fmapped.Add(frontblock);
			listidx = 0;
		}
		
		public float GetPerfomance(){
			return fmapped.Count;
		}
	}
	
	/// <summary>
	/// A bottom background block together with the offsets of all other background blocks from it.
	/// </summary>
	private class BlockDistanceList{
		public BlockScript mBlock;
		public List<BlockDistance> mDistances = new List<BlockDistance>();
		public BlockDistanceList(BlockScript b){
			mBlock = b;
		}
	}
	
	
	/// <summary>
	/// Largest angle error, in degrees, that still counts as the same orientation.
	/// </summary>
	const float MaxAngleMatchDelta = 14.0f;
	private TryMatchState mCurrentBestMatch;
	private List<TryMatchState> mMatchStates;
	
	// we need to run algorithm at different start positions
	// because of missing cloning objects from this position
	// in some circumstances.
	// so add objects that will be the start objects of mapping...
	private List<BlockDistanceList> mBottomBlockDistances;
	
	/// <summary>
	/// Sorts every block that has a Rigidbody into shape groups by comparing it with the first
	/// block of each existing group. Blocks with z &lt; 1 count as foreground and the rest as
	/// background, and match helpers are kept apart.
	/// </summary>
	void CreateBlockGroups(){
		mBackgroundBlocks = new List<BlockScript>();
		mForegroundBlocks = new List<BlockScript>();
		mMatchHelpers = new List<BlockScript>();
	
        var allblocks = (BlockScript[]) FindObjectsOfType(typeof(BlockScript));
        
        mBlock2Group = new Dictionary<BlockScript, int>();
        mBlockGroups = new List<BlockGroup>();
        List<BlockScript> gname = new List<BlockScript>();
        
        foreach(var b in allblocks){
        	if(b.GetComponent<Rigidbody>() == null){
        		continue;
        	}

        	// charging stations and stuff like this do not count to game play...
			if(b.mIsMatchHelper){
				mMatchHelpers.Add(b);
			} else{
	        	// look if this Block can be found in existing groups...
	        	int groupnumber = 0;
	        	bool found = false;
		        // When no group matches, the loop ends with groupnumber equal to gname.Count,
		        // which is exactly the index of the group added just below. The first block
		        // therefore creates group 0.
		        for(groupnumber = 0; groupnumber < gname.Count; groupnumber++){
        			if(IsOfSameType(gname[groupnumber].transform, b.transform)){
        				found = true;
        				break;
        			}
		        }
		        
		        if(!found){
        			gname.Add(b);	// add new block of same type (geometry!)
        			mBlockGroups.Add(new BlockGroup());
        		}
		        	
		        mBlock2Group.Add(b, groupnumber);
		        
		        if(b.transform.position.z < 1){
        			mForegroundBlocks.Add(b);
        			mBlockGroups[groupnumber].mForegroundBlocks.Add(b);
        		} else {
        			mBackgroundBlocks.Add(b);
        			mBlockGroups[groupnumber].mBackgroundBlocks.Add(b);
        		}
	        }
        }
        
        for(int g=0; g<mBlockGroups.Count; g++){
	        int bck = mBlockGroups[g].mBackgroundBlocks.Count;
	        int frnt = mBlockGroups[g].mForegroundBlocks.Count;
	        print("Blockgroup "+g + ":" + bck + "-" + frnt);
        }
   	}
   	
   	/// <summary>
   	/// Recomputes the stored offsets from current positions, since background blocks may move.
   	/// </summary>
   	void UpdateDistanceListDistances(){
		foreach(var blistel in mBottomBlockDistances){
			foreach(var bdist in blistel.mDistances){
				bdist.distance = bdist.block.transform.position - blistel.mBlock.transform.position;
			}		
		}    
	}
		
	/// <summary>
	/// Builds the reference lists lazily on first call. Their offsets are refreshed occasionally,
	/// every try is rerun from scratch, and the best one is kept. The background list must not be
	/// empty, because element 0 is read.
	/// </summary>
	void UpdateMatchBackground(){

		if(mBottomBlockDistances == null){
			mBottomBlockDistances = new List<BlockDistanceList>();
			
			var lowest = mBackgroundBlocks[0];
			
			foreach(var b in mBackgroundBlocks){
			
				// Every block flagged mIsAtBottom becomes a reference. Only if none is flagged
				// does the lowest block by y serve instead.
				if(b.mIsAtBottom){
					mBottomBlockDistances.Add(new BlockDistanceList(b));
				}
			
				if(b==lowest){
					continue;
				}
				var pos = b.transform.position;
				if(pos.y < lowest.transform.position.y){
					lowest = b;
				}
				
			}
			
			if(mBottomBlockDistances.Count==0){
				mBottomBlockDistances.Add(new BlockDistanceList(lowest));
			}
			
			foreach(var blistel in mBottomBlockDistances){
				foreach(var otherb in mBackgroundBlocks){
					if(otherb==blistel.mBlock){
						continue;
					}
					
					var dist3 = otherb.transform.position - blistel.mBlock.transform.position;
					
					var dd = new BlockDistance(otherb, dist3);
					blistel.mDistances.Add(dd);
				}		
			}
		}

		// This method only runs on frames divisible by 10, so in practice the refresh happens on
		// frames divisible by 210.
		if((Time.frameCount % 105)==0){
			UpdateDistanceListDistances();
		}
	
		// Built once: for each foreground block, one attempt per reference block in the same shape
		// group.
		if(mMatchStates == null){
			mMatchStates = new List<TryMatchState>();
		
			for(int i=0; i<mForegroundBlocks.Count; i++){
				var gnum = mBlock2Group[mForegroundBlocks[i]];
				
				// add a try match state for every bottom object in the current block group...
				foreach(var blistel in mBottomBlockDistances){
					if(mBlock2Group[blistel.mBlock] == gnum){
					
						mMatchStates.Add(new TryMatchState(blistel.mBlock, mForegroundBlocks[i], blistel.mDistances));
					}
				}
			}
		}
		

		BlockScript currentlyGrabbed = mClaw.GetGrabbedBlock();		
		
		for(int i=0; i<mMatchStates.Count; i++){
			var s = mMatchStates[i];
			
			s.Reset();	// delete all mappings for this round...
			
			// The block in the claw cannot be an anchor; its attempt keeps only the reset mapping.
			if(s.frontblock == currentlyGrabbed){
				continue;
			}
			
			// Equivalence180 treats flipped blocks as equal: an angle of 170 gives an error of 10,
			// which passes. For Equivalence90, an angle of 80 gives min(100, 10, 80) = 10 and
			// passes, while 45 fails.
			if(s.backblock.mRotationMatchType == BlockScript.RotationMatchType.Equivalence180){
				var angle = Vector3.Angle(s.backblock.transform.rotation * YAxis, s.frontblock.transform.rotation * YAxis);
				var delt = Mathf.Min(180 - angle, angle);
				
				if(delt>MaxAngleMatchDelta){
					continue;
				}
			}
			
			if(s.backblock.mRotationMatchType == BlockScript.RotationMatchType.Equivalence90){
				var angle = Vector3.Angle(s.backblock.transform.rotation * YAxis, s.frontblock.transform.rotation * YAxis);
				var delt = Mathf.Min(180 - angle, Mathf.Abs(90 - angle), angle);
				
				if(delt>MaxAngleMatchDelta){
					continue;
				}
			}
			
			while(s.listidx < s.distlist.Count){
			
				// A single call consumes the whole list, so the loop body runs once.
				TryMatchBackGround(mMatchStates[i]);
			}
		}
		
		mCurrentBestMatch = GetBest(mMatchStates);
	}
	
	/// <summary>
	/// Returns the earliest attempt in mMatchStates with the most mapped blocks; ties keep the
	/// earlier one. The list must not be empty.
	/// </summary>
	private TryMatchState GetBest(List<TryMatchState> list){
		var currentbest = mMatchStates[0];
		for(int i=1; i<mMatchStates.Count; i++){
			var l = mMatchStates[i];	
			if(l.GetPerfomance() > currentbest.GetPerfomance()){
				currentbest = l;
			}
		}
		return currentbest;
	}
	
	/// <summary>
	/// For each background block, its foreground counterpart is expected at the anchor position
	/// plus the stored offset. Among unmapped, ungrabbed foreground blocks of the same shape that
	/// pass the angle test, the one with the smallest relative error is taken if that error is
	/// under 0.11. Each foreground block is used at most once per attempt.
	/// </summary>
	private void TryMatchBackGround(TryMatchState tms){
		
		var currentlyGrabbed = mClaw.GetGrabbedBlock();
		
		// go through background blocks order by their distance to backblock.
		// Add this distance to frontblock and try to find a frontblock of same
		// type that is close to the place expected...
		
		while(tms.listidx < tms.distlist.Count){
		
			var td = tms.distlist[tms.listidx];
	
			// increment for next call..
			tms.listidx++;
		
			var backmap = td.block;
			var backvec = backmap.transform.rotation * YAxis;
			
			int backgroupnumber = mBlock2Group[backmap];
			
			var freelist = mBlockGroups[backgroupnumber].mForegroundBlocks;
			
			float currentbestvalue = float.MaxValue;
			BlockScript currentbestblock = null;
			
			for(int m=0; m<freelist.Count; m++){
				var frontcandidate = freelist[m];
				if(tms.fmapped.Contains(frontcandidate)){
					continue;
				}
				
				if(currentlyGrabbed == frontcandidate){
					continue;
				}
				
				if(backmap.mRotationMatchType == BlockScript.RotationMatchType.Equivalence180){
					var angle = Vector3.Angle(backvec, frontcandidate.transform.rotation * YAxis);
					var delt = Mathf.Min(180 - angle, angle);
					
					if(delt>MaxAngleMatchDelta){					
						continue;
					}
				}
				
				if(backmap.mRotationMatchType == BlockScript.RotationMatchType.Equivalence90){
					var angle = Vector3.Angle(backvec, frontcandidate.transform.rotation * YAxis);
					var delt = Mathf.Min(180 - angle, Mathf.Abs(90 - angle), angle);
					
					if(delt>MaxAngleMatchDelta){					
						continue;
					}
				}
				
				
				Vector2 dist = frontcandidate.transform.position - tms.frontblock.transform.position;
				var dist2 = dist - td.distance;

		
				// The error on each axis is divided by the offset on that axis, floored at 2. For
				// an offset of (6, 1) the divisors are 6 and 2, so an error of (0.5, 0.1) scores
				// max(0.083, 0.05) = 0.083 and is accepted, while a y error of 0.3 scores 0.15 and
				// is rejected.
				var ax = Mathf.Abs(td.distance.x);
				var ay = Mathf.Abs(td.distance.y);
				
				if(ax < 2.0f){
					ax = 2;
				}
				
				if(ay < 2.0f){
					ay = 2;
				}
			
				dist2.x = Mathf.Abs(dist2.x) / ax;
				dist2.y = Mathf.Abs(dist2.y) / ay;	
				
				float val = Mathf.Max(dist2.x,dist2.y);

				if(currentbestvalue > val){
					currentbestvalue = val;
					currentbestblock = frontcandidate;
				}
			}
			
			if(currentbestvalue < 0.11){
				tms.fmapped.Add(currentbestblock);
			}
		}
	}
		
	/// <summary>
	/// The count includes the anchor, which stands in for the reference block itself, so n
	/// background blocks need n mapped foreground blocks.
	/// </summary>
	private bool CopyBackgroundDone(){
		if(mCurrentBestMatch==null){
			return false;
		}
		return mCurrentBestMatch.fmapped.Count == mBackgroundBlocks.Count;
	}

	/// <summary>
	/// Every moveable block that is needed for winning must lie inside the bounding of at least one
	/// listed block.
	/// </summary>
	private bool AllInsideDone(){
		var allblocks = (BlockScript[]) FindObjectsOfType(typeof(BlockScript));
		if(mBlocks.Count==0){
			return false;
		}
		
		foreach(var others in allblocks){
			if(!others.IsMoveable()){
				continue;
			}
			
			if(others.mNotNeededForWinning){
				continue;
			}
			
			bool found = false;
			foreach(var j in mBlocks){
				if(j.IsInsideBounding(others)){
					found = true;
					break;
				}
			}
			if(!found){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Needs at least two listed blocks, and each must connect to the first.
	/// </summary>
	private bool ConnectDone(){
		if(mBlocks.Count<2){
			return false;
		}
		var first = mBlocks[0];
		for(int i=1; i<mBlocks.Count; i++){
			if(!mBlocks[i].IsConnectedTo(first)){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The smiley must carry a BlockScript. Returns true if it touches any listed block.
	/// </summary>
	public bool IsSmileyTouchingGreen(SmileyScript s){
		var smlbs = s.GetComponent<BlockScript>();		
		foreach(var b in mBlocks){
			if(smlbs.HasContactWith(b)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when no smiley is in water, which includes the case of no smileys at all. The other
	/// smiley checks likewise succeed when there are no smileys.
	/// </summary>
	private bool SmileyOutOfWater(){
		var smileys = (SmileyScript[]) FindObjectsOfType(typeof(SmileyScript));
		foreach( var s in smileys){
			if(s.GetComponent<BlockScript>().IsInWater()){
				return false;
			}
		}
		return true;
	}

	private bool SmileyInWater(){
		var smileys = (SmileyScript[]) FindObjectsOfType(typeof(SmileyScript));
		foreach( var s in smileys){
			if(!s.GetComponent<BlockScript>().IsInWater()){
				return false;
			}
		}
		return true;
	}
	
	private bool SmileyTouchingGreen(){
		var smileys = (SmileyScript[]) FindObjectsOfType(typeof(SmileyScript));
		foreach( var s in smileys){
			if(!IsSmileyTouchingGreen(s)){
				return false;
			}
		}
		return true;
	}
	
	private bool SmileysInShelter(){
		var smileys = (SmileyScript[]) FindObjectsOfType(typeof(SmileyScript));
		foreach( var s in smileys){
			if(!s.IsHappyInShelter()){
				return false;
			}
		}
		return true;
	}	
	
	// is checked every physics update call
	// and just determines if level was done or not.
	// counting and former state must be dealt in another function
	private bool IsLevelDone(){
		
		if(IsLevelLost()){
			return false;
		}
		
		bool isdone = false;
	

		if(!mWinWithBlocksInWater){
			var allblocks = (BlockScript[]) FindObjectsOfType(typeof(BlockScript));		
			foreach(var b in allblocks){
				
				if(b.mNotNeededForWinning){
					continue;
				}
			
				if(b.IsInWater())
				{
					return false;
				}
			}
		}

		if(!mWinWithGrabbedBlock){
			if(mClaw.GetGrabbedBlock()!=null || mClaw.IsTouchingBlock()){
				return false;
			}
		}
		
		switch(mGameMode){
		case GameMode.Reach:
			isdone = ReachDone();
			break;
		case GameMode.Stack:
			isdone = StackDone();
			break;
		case GameMode.Connect:
			isdone = ConnectDone();
			break;
		case GameMode.AllInside:
			isdone = AllInsideDone();
			break;
		case GameMode.SmileyTouchingGreen:
			isdone = SmileyTouchingGreen();
			break;
		case GameMode.SmileyInShelter:
			isdone = SmileysInShelter();
			break;
		case GameMode.SmileyOutOfWater:
			isdone = SmileyOutOfWater();
			break;
		case GameMode.SmileyInWater:
			isdone = SmileyInWater();
			break;
		case GameMode.CopyBackground:
			isdone = CopyBackgroundDone();
			break;
		}
		return isdone;
	}
	
	public bool IsLevelLost(){
		return mGameLost;
	}
	
	/// <summary>
	/// Projects a screen position onto the z = 0 game plane through the main camera.
	/// </summary>
	public static Vector3 Screen2GamePlane(Vector3 screenpos){
		Ray ray = Camera.main.ScreenPointToRay(screenpos);	
		float distance = 0.0f;	
		GamePlane.Raycast( ray, out distance );
		
		return ray.GetPoint(distance);
	}
	
	/// <summary>
	/// Same projection as above, starting from a viewport position (0 to 1 on each axis).
	/// </summary>
	public static Vector3 ViewPort2GamePlane(Vector3 viewportpos){
		Ray ray = Camera.main.ViewportPointToRay(viewportpos);	
		float distance = 0.0f;	
		GamePlane.Raycast( ray, out distance );
		
		return ray.GetPoint(distance);
	}	
}
