/*
 * Keeps one persistent object that holds the game edition and lazily loads and caches fonts,
 * sounds, textures and a prefab, all through static accessors. It also scales IMGUI drawing to a
 * 600-unit-wide virtual screen and stores the sound on/off switch in PlayerPrefs. A second job is
 * bridging to the Android activity for ads, ad pages, analytics, rating and in-app purchases.
 * Awake must run first, since GetConfig and GetEdition read the instance it stores. Start then
 * refreshes purchase states, sets ads and loads the start scene, and Update drains purchase
 * results from Java into BuyMenu articles and registered listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainScript : MonoBehaviour
{
	//******************************
	//* VARIABLES
	//******************************
	
	//Main Variables
	public GameEdition mEdition;
	
	/// <summary>
	/// Passed to GlobalSettings.GetEditionConfig to pick the edition's configuration.
	/// </summary>
	public enum GameEdition
	{
		CraneMissions_Full = 0,
		CraneMissions_Lite = 1,
		BuildingGame = 2,
	}
	
	/// <summary>
	/// GUI.depth base for menus; GScrollView draws one level in front of it, at 9.
	/// </summary>
	public const int BaseMenuDepth = 10;
	public static int mCurrentMenuDepth;
	
	//Singleton
	private static MainScript mThis;
	//Ads
	private static bool mShowAds;

	public static bool mShowedPrototypeWarning = false;
	
	//* Sounds
	public const float SoundUpdateIntervall = 0.0333f; //30 per second
	/// <summary>
	/// PlayerPrefs key for the sound switch: 1 means on, 0 means off, and it defaults to 1 when
	/// missing.
	/// </summary>
	private const string PlaySoundKey = "PlaySound2";
	
	
	//Level Information Variables
	public static string Scene_StartScreen = "startscene";
	/// <summary>
	/// Scene names passed to Application.LoadLevel; Start loads Scene_StartScreen.
	/// </summary>
	public static string Scene_SceneryChooser = "choosescene";
	
	//Scenario
	public static int mCurrentScenarioID = -1;
	
	//* Fonts
	private static Font mFont15 = null;
	private static Font mFont20 = null;
	private static Font mFont25 = null;
	private static Font mFont30 = null;
	private static Font mAsignFont = null;
	
	private static Font mFontBigDigits = null;
	

	
	//* Sounds
	private static AudioClip  mButtonClip = null;
	private static bool  mSound = true;
	private static AudioClip mFiveClockTickClip = null;
	private static AudioClip mDrop1Clip = null;
	private static AudioClip mDrop2Clip = null;
	private static AudioClip mLooseClip = null;
	private static AudioClip mWin1Clip = null;
	private static AudioClip mWin2Clip = null;
	private static AudioClip mContinueClip = null;
	private static AudioClip mExplodeClip = null;
	private static AudioClip mWaterSplashClip = null;
	private static AudioClip mLeaveWaterClip = null;
	
	//* Prefabs
	private static Object mExplodePrefab = null;
	
	/// <summary>
	/// Cached currentActivity object; it stays null in the Windows and OSX editors and on iPhone,
	/// where GetJava returns null before touching it.
	/// </summary>
	static AndroidJavaObject mJava = null;

	private static int mRandomExtraSeconds = 0;
	
	//* GUI
	public static GUIStyle NoStyle = new GUIStyle();
	
	
	//******************************
	
	//******************************
	//* MONOBEHAVIOUR FUNCTIONS
	//******************************
	void Awake()  
	{
		//* Fonts
		GetFont15(); GetFont20(); GetFont25();
		
		// Stored before the other loads so that static calls made from here on can reach the
		// instance.
		mThis =this;
		
		GetFont30();
		GetAsignFont();	
		GetExplodeClip();
		GetExplodePrefab();
		GetFontBigDigits();
		
		mButtonClip = (AudioClip)Resources.Load("sounds/button");
		// Restores the persisted switch; a missing key reads as 1, so sound starts on.
		mSound = PlayerPrefs.GetInt(PlaySoundKey,1) == 1;
		
		// Keeps this object, and with it mThis, alive when Start loads the start scene and on
		// every later scene change.
		DontDestroyOnLoad (gameObject);
		
		GetTextureSoundOn();
		GetTextureSoundOff();
		
		// Random.value is in [0, 1], so this yields a whole number from 0 to 1000.
		mRandomExtraSeconds = (int)(Random.value*1000.0f);
		
		mPhysicsTimeScale = 1.0f;
		
	}
	
	public static GlobalSettings.Scenario GetScenario()
	{
		// Throws if the config is null or mCurrentScenarioID is still -1 or out of range.
		return GetConfig().mScenarios[mCurrentScenarioID];
	}
	
	
	public static GlobalSettings.EditionConfig GetConfig()
	{
		// Before Awake has run, or once the object is gone, callers get null; IsAdShown checks for
		// this.
		if (mThis == null)
		{
			return null;
		}
		return GlobalSettings.GetEditionConfig(mThis.mEdition);
	}
	
	public void OnGUI()
	{
	}
	
	//******************************
	
	public static GameEdition GetEdition()
	{
		// Unlike GetConfig, this does not check mThis for null.
		return mThis.mEdition;
	}
	private static float mPhysicsTimeScale = 1.0f;
	public static float GetPhysicsTimeScale()
	{
		
		return mPhysicsTimeScale;
	}
	public static string GetPackageVersionName()
	{
		// Outside Android the version name is empty and AllowAccessLockedLevels is false.
		if(GetJava() == null)
		{
			return string.Empty;
		}
		
		return GetJava().Call<string>("getVersionNameUnity");
	}
	public static bool AllowAccessLockedLevels()
	{
		if(GetJava() == null)
		{
			return false;
		}
		return GetJava().Call<bool>("unlockAllUnity");
	}
	
	public static bool ShowFPS()
	{
		return GlobalSettings.IsTestMode();
	}
	
	public static void DrawGUILabel(Rect position, string text, GUIStyle style)
	{
		// Nothing is drawn while a level is loading.
		if (Application.isLoadingLevel)
		{
			return;
		}
		GUI.Label(position, text, style);
	}
	public static void DrawShadowedGUILabel(Rect position, string text, GUIStyle style, float offset)
	{
		if (Application.isLoadingLevel)
		{
			return;
		}
		// The style is copied so that turning the shadow black does not change the caller's style.
		GUIStyle uistyle = new GUIStyle(style);
		
		uistyle.normal.textColor = Color.black;
		
		// The black copy is drawn offset down and right first, then the real text is drawn on top
		// at the original spot, which leaves a shadow of offset units.
		position.x += offset ;
		position.y += offset ;
		
		GUI.Label(position, text, uistyle);
		position.x -= offset;
		position.y -= offset;
		GUI.Label(position, text, style);
	}
	
	void Start()
	{
		foreach(BuyMenu.Article a in BuyMenu.mArticleList)
		{
			a.UpdateBoughtState();
		}
		// Ads are turned on unless the ad-remover article is already bought.
		enableAdUnit(!BuyMenu.Article_AdRemover.GetInstance().IsBought());
		
		Application.LoadLevel(Scene_StartScreen);
		
	}
	
	void Update()
	{
		// Processes every item id Java has queued since the last frame; in the editor
		// HasUpdatedShopItem is false, so the loop never runs.
		while(HasUpdatedShopItem())
		{
			string itemid = PopLastUpdatedShopItem();
			// Ids that do not match a known BuyMenu article are dropped.
			if(!BuyMenu.mArticleDictionary.ContainsKey(itemid))
			{
				continue;
			}
			BuyMenu.Article a = BuyMenu.mArticleDictionary[itemid];
			a.UpdateBoughtState();
			// Only bought articles are tracked and enabled, but listeners below hear about every
			// known article whether it was bought or not.
			if(a.IsBought())
			{
				TrackEvent("Purchase", "Bought", itemid, 0);
				a.Enable();
			}
			// Listeners must not add or remove themselves inside PurchaseUpdated, because the set
			// is being enumerated here.
			foreach(PurchaseUpdateListener listener in mPurchaseUpdateListener)
			{
				listener.PurchaseUpdated(a);
			}
		}
		
	}
	//******************************
	
	//******************************
	//* GUILAOUT RELATED
	//******************************
	
	public static void DoSoundButton(float transp)
	{	
		// The icon shows the current state, and a press flips and persists it. PlayButtonSound
		// runs after the flip, so the click is heard only when sound was just turned on.
		Texture image = GetPlaySound()?GetTextureSoundOn():GetTextureSoundOff();
		GUI.color = new Color(1,1,1,transp);
		if(GUI.Button(new Rect(10.0f,10.0f,60.0f,60.0f), image, NoStyle))
		{
			//Switch Sound on/off
			SetPlaySound(!GetPlaySound());
			PlayButtonSound();
		}
		
	}
	
	static Dictionary<string, Texture> mTextures;
	public static Texture GetTexture(string texturename)
	{
		if(mTextures == null)
		{
			mTextures = new Dictionary<string, Texture>();
		}
		
		string path = "textures/"+texturename;
		
		
		
		if(!mTextures.ContainsKey(path))
		{
			// The load result is cached under its full path even if it is null, so a missing
			// texture is not looked up again.
			mTextures.Add(path, (Texture)Resources.Load(path));
		}
		return mTextures[path];
	}
	
	public static Texture GetRateItButton()
	{
		return GetTexture("menu/ratebutton");
	}
	public static Texture GetTextureBlack()
	{
		return GetTexture("menu/blacksquare");
	}
	

	
	public static Texture GetBigFrame()
	{
		return GetTexture("menu/bigframe");
	}
	
	public static Texture GetSmallFrame()
	{
		return GetTexture("menu/smallframe");
	}
	
	public static Texture GetTextureCraneMissionsAd()
	{
		return GetTexture("cranemissionsad");
	}
	
	public static Texture GetContinueButton()
	{
		return GetTexture("menu/but_continue");
	}
	
	public static Texture GetNextButton()
	{
		return GetTexture("menu/but_next");
	}
	
	public static Texture GetMenuButton()
	{
		return GetTexture("menu/but_menu");
	}
	
	public static Texture GetOKButton()
	{
		return GetTexture("menu/but_ok");
	}
	
	public static Texture GetRetryButton()
	{
		return GetTexture("menu/but_retry");
	}
	
	public static Texture GetTextureNewRecord()
	{
		return GetTexture("menu/newrecord");
	}
	
	public static Texture GetTextureBigStar()
	{
		return GetTexture("menu/star");
	}
	
	public static Texture GetTextureCancel()
	{
		return GetTexture("cancelbutton");
	}
	
	public static Texture GetTextureSettings()
	{
		return GetTexture("settings");
	}
	
	public static Texture GetTextureBackButton()
	{
		return GetTexture("backbutton");
	}
	
	public static Texture GetTexturePause()
	{
		return GetTexture("pause");
	}

	
	public static Texture GetTextureShop()
	{
		return GetTexture("shopbutton");
	}
	public static Texture GetTextureSoundOn()
	{
		return GetTexture("soundon");
	}
	
	public static Texture GetTextureSoundOff()
	{
		return GetTexture("soundoff");
	}
	
	//******************************
	
	//******************************
	// SOUND STUFF
	//******************************
	
	//* Start and Stop Sounds
	
	public static AudioClip GetPauseContinueClip()
	{
		// The clip and prefab getters below load on first use. If the load returns null, the field
		// stays null and the next call tries again.
		if(mContinueClip == null) 
		{
			mContinueClip = (AudioClip)Resources.Load("sounds/pausecontinue");
		}
		
		return mContinueClip;
	}
	
	public static Object GetExplodePrefab()
	{
		if(mExplodePrefab == null) 
		{
			mExplodePrefab = Resources.Load("prefabs/Exploding");
		}
		
		return mExplodePrefab;	
	}
	
	public static AudioClip GetExplodeClip()
	{
		if(mExplodeClip == null) 
		{
			mExplodeClip = (AudioClip)Resources.Load("sounds/explode");
		}
		
		return mExplodeClip;
	}
	
	public static AudioClip GetWaterSplashSound()
	{
		if(mWaterSplashClip == null) 
		{
			mWaterSplashClip = (AudioClip)Resources.Load("sounds/water_splash");
		}
		
		return mWaterSplashClip;
	}
	
	public static AudioClip GetLeaveWaterSound()
	{
		if(mLeaveWaterClip == null) 
		{
			mLeaveWaterClip = (AudioClip)Resources.Load("sounds/outofwater");
		}
		
		return mLeaveWaterClip;
	}
	
	
	
	public static AudioClip GetFiveClockTickClip()
	{
		if(mFiveClockTickClip == null) 
		{
			mFiveClockTickClip = (AudioClip)Resources.Load("sounds/5clockticks");
		}
		
		return mFiveClockTickClip;
	}
	
	public static AudioClip GetDrop1Clip()
	{
		if(mDrop1Clip == null) 
		{
			mDrop1Clip = (AudioClip)Resources.Load("sounds/drop1");
		}
		
		return mDrop1Clip;
	}
	public static AudioClip GetDrop2Clip()
	{
		if(mDrop2Clip == null) 
		{
			mDrop2Clip = (AudioClip)Resources.Load("sounds/drop2");
		}
		
		return mDrop2Clip;
	}
	
	public static AudioClip GetLooseClip()
	{
		if(mLooseClip == null) 
		{
			mLooseClip = (AudioClip)Resources.Load("sounds/loose");
		}
		
		return mLooseClip;
	}
	public static AudioClip GetWin1()
	{
		if(mWin1Clip == null) 
		{
			mWin1Clip = (AudioClip)Resources.Load("sounds/win1");
		}
		
		return mWin1Clip;
	}
	public static AudioClip GetWin2()
	{
		if(mWin2Clip == null) 
		{
			mWin2Clip = (AudioClip)Resources.Load("sounds/win2");
		}
		
		return mWin2Clip;
	}
	
	public static void PlayButtonSound()
	{
		//Load Button Sound if not done yet
		if(mButtonClip == null) 
		{
			mButtonClip = (AudioClip)Resources.Load("sounds/button");
		}

		// Playback is skipped when sound is off or the clip could not be loaded.
		if(mSound && mButtonClip != null)
		{
			AudioSource.PlayClipAtPoint(mButtonClip, new Vector3(0,0,0));
		}
	
	}
	
	public static bool GetPlaySound()
	{
		return mSound;
	}
	
	public static void SetPlaySound(bool v)
	{
		mSound = v;
		// Written at once, so the choice survives a restart.
		PlayerPrefs.SetInt(PlaySoundKey,v?1:0);
	}
	
	public static void enableAdUnit(bool v)
	{
		if (GetJava() == null)
		{
			return;
		}
		if(v)
		{
			GetJava().Call("enableAdUnitUnity");
		}
		else
		{
			GetJava().Call("disableAdUnitUnity");
		}
		
	}
	
	
	public static float GUIWidth()
	{
		// Width of the virtual GUI space; every menu lays out in these units and the matrix scales
		// them to the screen.
		return 600;
	}
	
	public static Font GetFont15()
	{
		if(mFont15 == null)
		{
			mFont15 = (Font)Resources.Load("fonts/Font15");
		}
		
		return mFont15;
	}
	public static Font GetFont20()
	{
		if(mFont20 == null)
		{
			mFont20 = (Font)Resources.Load("fonts/Font20");
		}
		
		return mFont20;
	}
	public static Font GetFont25()
	{
		if(mFont25 == null)
		{
			mFont25 = (Font)Resources.Load("fonts/Font25");
		}
		
		return mFont25;
	}
	
	public static Font GetAsignFont()
	{
		if(mAsignFont == null)
		{
			mAsignFont = (Font)Resources.Load("fonts/asignfont");
		}
		
		return mAsignFont;
	}
	
	public static Font GetFont30()
	{
		if(mFont30 == null)
		{
			mFont30 = (Font)Resources.Load("fonts/Font30");
		}
		
		return mFont30;
	}
	
	public static Font GetFontBigDigits()
	{
		if(mFontBigDigits == null)
		{
			mFontBigDigits = (Font)Resources.Load("fonts/FontBigDigits");
		}
		
		return mFontBigDigits;
	}
	
	public static float GUIHeight()
	{
		// Height follows the screen aspect, for example 600 / 1200 * 800 = 400 on a 1200x800
		// screen.
		return GUIWidth() / Screen.width * Screen.height;
	}
	
	private static Matrix4x4 mOrigGUI = new Matrix4x4();
	
	public static void SetGUIMatrix()
	{
		// On a 1200-pixel-wide screen the scale is 2, so virtual x = 600 reaches the right edge.
		float scale = Screen.width / GUIWidth();
		Matrix4x4 guiMatrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(scale, scale, 1));
		// The current matrix is saved for ResetGUIMatrix. Calls must be paired and not nested,
		// since a second SetGUIMatrix would overwrite the saved matrix with a scaled one.
		mOrigGUI = GUI.matrix;
		GUI.matrix = guiMatrix;
	}
	public static void ResetGUIMatrix()
	{
		GUI.matrix = mOrigGUI;
	}
	
	public static bool ShowRateIt()
	{
		// Needs more than 12 stars in total and the edition's rate-button flag.
		return DataStore.GetTotalStars() > 12 && GetConfig().mShowRateButton;
	}
	
	public void QuitPlaying()
	{
		
	}
		
	//*** Testing with Android Java
	public static AndroidJavaObject GetJava()
	{
		// GetJava returns null on these three platforms. Callers use that null as the signal to
		// skip Java and return fallback values.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			return null;
		}
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return null;
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return null;
		}
		
		if (mJava == null)
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (up != null) 
			{
			   // The activity is fetched once and reused after that.
			   mJava = up.GetStatic<AndroidJavaObject>("currentActivity");
			}  
		}
		return mJava;
	}
	
	public static void ConsiderFullscreenAd()
	{
		if (GetJava() == null)
		{
			return;
		}
		
		GetJava().Call("considerFullscreenAdUnity");
	
	}
	
	/// <summary>
	/// One ad page entry: the page path sent to Java plus its two ad flags.
	/// </summary>
	struct PageSetting
	{
		public string mPage;
		public bool mAllowAds;
		public bool mDontRemoveAds;
		
		public PageSetting(string page, bool allowads, bool dontRemoveAds)
		{
			mPage = page;
			mAllowAds = allowads;
			mDontRemoveAds = dontRemoveAds;
		}
		

	}
	
	static Stack<PageSetting> mPageAdSettingStack = new Stack<PageSetting>();
	
	public static void SetPage(string page, bool allowads = true, bool dontremovead = false)
	{
		PageSetting setting = new PageSetting(page, allowads, dontremovead);
		// A new top-level page replaces the whole stack, so the pages pushed under the old one are
		// forgotten.
		mPageAdSettingStack.Clear();
		mPageAdSettingStack.Push(setting);
		
		if (GetJava() == null)
		{
			return;
		}
		GetJava().Call("setPageUnity", setting.mPage, setting.mAllowAds, setting.mDontRemoveAds);
		
		print("Adpage:"+page);
	}
	
	public static void PushAdPage(string page, bool allowads = false, bool dontremovead = false)
	{
		// Pushed pages extend the top page's path. SetPage("menu") followed by PushAdPage("shop")
		// yields "menu/shop", and a push onto an empty stack yields "/shop".
		string basePage;
		if (mPageAdSettingStack.Count == 0)
		{
			basePage = "/";
		}
		else
		{
			basePage = mPageAdSettingStack.Peek().mPage + "/";
		}
		PageSetting setting = new PageSetting(basePage + page, allowads, dontremovead);
		mPageAdSettingStack.Push(setting);
		if (GetJava() == null)
		{
			return;
		}

		GetJava().Call("setPageUnity", setting.mPage, setting.mAllowAds, setting.mDontRemoveAds);
		print("PUSH Adpage:");
		
	}
	
	public static void PopAdPage()
	{
		// Needs at least two entries, because the page beneath must remain to be peeked; otherwise
		// Pop or Peek throws InvalidOperationException.
		mPageAdSettingStack.Pop();
		PageSetting setting = mPageAdSettingStack.Peek();
		if (GetJava() == null)
		{
			return;
		}
		GetJava().Call("setPageUnity", setting.mPage, setting.mAllowAds, setting.mDontRemoveAds);
		print("POP Adpage:");
		
	}
	
	public static bool IsAdShown()
	{
		if (GetConfig() == null) return false;
		
		// With no Java, an edition that shows advertising reports true, so layouts reserve ad
		// space in the editor.
		if (!GetConfig().mShowAdvertising)
		{
			return false;
		}
	
		if (GetJava() == null)
		{
			return true;
		}
		return GetJava().Call<bool>("isAdShownUnity");
	}
	
	public static float GetAdWidth()
	{
		
		if (GetJava() == null)
		{
			return 0;
		}
		
		int w = GetJava().Call<int>("getAdWidthUnity");
		// Converts ad pixels to GUI units. For example, 300 px on an 800-pixel-high screen with
		// GUI height 400 gives 150.
		return w * GUIHeight() / Screen.height;
	}
	
	public static float GetLeftSideAdHeight()
	{
		return 0;
		
	}
	
	public static float GetRightSideAdHeight()
	{
		if (GetJava() == null)
		{
			return 0;
		}
		
		// Reports 0 while no ad is shown, so callers reserve no space then.
		bool shown = GetJava().Call<bool>("isAdShownUnity");
		
		if (!shown)
		{
			return 0;
		}
		
		int h = GetJava().Call<int>("getAdHeightUnity");
		return h * GUIHeight() / Screen.height;
	}
	
	public static void TrackEvent(string category, string action, string label, int value)
	{
		if (GetJava() != null)
		{
			GetJava().Call("trackEventUnity", category, action, label, value);
		}
	}
	
	public static void RateIt()
	{
		// The rate-it state is stored even when there is no Java to open the rating page.
		DataStore.SetShowRateItMenuState(1);
		if (GetJava() != null)
		{
			GetJava().Call("rateItUnity");
		}
	}
	
	public static void ExportPreferences()
	{
		if (GetJava() != null)
		{
			GetJava().Call("exportPreferencesUnity");
		}
	}
	
	public static void BuyCraneMissions(string adidentifier)
	{
		if (GetJava() != null)
		{
			GetJava().Call("buyCraneMissionsUnity", adidentifier);
		}
	}
	
	public static void RestoreShopItems()
	{
		if (GetJava() == null)
		{
			return;
		}
		
		GetJava().Call("restorePurchasesUnity");
	}
	
	static bool HasUpdatedShopItem()
	{
		if (GetJava() == null)
		{
			return false;
		}
		
		return GetJava().Call<bool>("hasUpdatedItemUnity");
	}
	
	static string PopLastUpdatedShopItem()
	{
		if (GetJava() == null)
		{
			return null;
		}
		
		return GetJava().Call<string>("popLastUpdatedItemUnity");
	}
	
	public static bool IsShopItemBought(string itemid)
	{
		if (GetJava() == null)
		{
			return false;
		}
		return GetJava().Call<bool>("isArticleBoughtUnity", itemid);		
	}
	
	public static bool IsBillingSupported()
	{
		if (GetJava() == null)
		{
			// Without Java, billing counts as supported, while IsShopItemBought still reports
			// false.
			return true;
		}
		
		return GetJava().Call<bool>("isBillingSupportedUnity");				
	}
	
	public static void PurchaseShopItem(string itemid)
	{
		if (GetJava() == null)
		{
			return;
		}
		
		// Logs intent before the purchase call; Update logs "Bought" when the result arrives.
		TrackEvent("Purchase", "Considering", itemid, 0);
		GetJava().Call("purchaseArticleUnity", itemid);
	}
	
	public interface PurchaseUpdateListener
	{
		void PurchaseUpdated(BuyMenu.Article article);
	}
	
	/// <summary>
	/// A set, so adding the same listener twice registers it only once.
	/// </summary>
	static HashSet<PurchaseUpdateListener> mPurchaseUpdateListener = new HashSet<PurchaseUpdateListener>();
	
	public static void AddPurchaseUpdateListener(PurchaseUpdateListener l)
	{
		mPurchaseUpdateListener.Add(l);
	}
	
	public static void RemovePurchaseUpdateListener(PurchaseUpdateListener l)
	{
		mPurchaseUpdateListener.Remove(l);
	}
	
	
}
