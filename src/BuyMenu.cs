/*
 * Keeps a static catalogue of articles that can be bought and shows a scrolling shop menu. The
 * menu lists a restore-purchases button and each article not yet bought. Each Article registers
 * itself by market id in a static dictionary and list, and the static constructor creates the
 * single ad-remover article. The menu listens for purchase updates from MainScript and rebuilds
 * its scroll view on each one, keeping the scroll offset. A dictionary maps each button back to
 * its article id for clicks. The menu closes on Escape or once every article is bought.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyMenu : MonoBehaviour, MainScript.PurchaseUpdateListener, GScrollView.ScrollButtonClickListener {
	const string RestoreItemsKey = "restore_items";
	
	public abstract class Article {
		public float mWidth;
		public float mHeight;
		
		public string mMarket_ID;
		public string mBuyButton;
		
		public abstract void Enable();
		
		bool mIsBought;
		
		public Article(string market_id, string buybutton, float width, float height) {
			mMarket_ID = market_id;
			mBuyButton = buybutton;
			// Registration uses Dictionary.Add, so a second article with the same market id
			// throws.
			BuyMenu.mArticleDictionary.Add(market_id, this);
			BuyMenu.mArticleList.Add(this);
			mWidth = width;
			mHeight = height;
		}
		
		public void UpdateBoughtState() {
			// IsBought returns the value cached here, not a fresh store query.
			mIsBought = MainScript.IsShopItemBought(mMarket_ID);
		}
		
		public bool IsBought() {
			return mIsBought;
		}
		
		public void Buy() {
			MainScript.PurchaseShopItem(mMarket_ID);
		}
		
	} 
	
	public class Article_AdRemover :Article {
		
		public Article_AdRemover() : base("adremover_001", "removeadsbutton", 250, 100) {
			mArticleAdRemover = this;
		}
		
		public static Article_AdRemover GetInstance() {
			return mArticleAdRemover;
		}
		
		public override void Enable() {
			MainScript.enableAdUnit(false);
		}
	}
	
	static Article_AdRemover mArticleAdRemover;

	/// <summary>
	/// The field initializers for the dictionary and the list run before this body, so the new
	/// article can register into them.
	/// </summary>
	static BuyMenu() {
		new Article_AdRemover();
	}
	
	const float ButtonDist = 20;
	
	public static Dictionary<string, Article> mArticleDictionary = new Dictionary<string, Article>();
	public static List<Article> mArticleList					= new List<Article>();
	
	GScrollView mScrollView;
	Dictionary<GScrollView.ScrollButton, string> mButtons;
	
	float mYPos;
	
	/// <summary>
	/// With an empty list this returns true, which would close the menu right away.
	/// </summary>
	public static bool BoughtEverything() {
		foreach(Article a in mArticleList) {
			if (!a.IsBought()) {
				return false;
			}
		}
		return true;
	}
	
	void Start () {
		MainScript.mCurrentMenuDepth ++;
		mButtons = new Dictionary<GScrollView.ScrollButton, string>();
		mScrollView = gameObject.AddComponent<GScrollView>();
		MainScript.AddPurchaseUpdateListener(this);
		
		MainScript.PushAdPage("BuyMenu");
		
		CreateMenu();
	}
	
	/// <summary>
	/// Any old scroll view is destroyed and replaced, so buttons from an earlier build never stay
	/// behind.
	/// </summary>
	void CreateMenu() {
		Vector2 lastScroll = Vector2.zero;
		if (mScrollView != null) {
			lastScroll = mScrollView.mScrollOffset;
			Destroy(mScrollView);
		}
		mScrollView = gameObject.AddComponent<GScrollView>();
		
		mButtons = new Dictionary<GScrollView.ScrollButton, string>();
		
		mYPos = 30;
		// restore items
		Texture t = MainScript.GetTexture("restorebutton");
		float h = 60;
		// The width keeps the texture's shape at a height of 60. For example, a 200x80 texture
		// becomes 150 wide.
		float w = t.width * h / t.height;
		AddButton(w, h, t, RestoreItemsKey);
		
		foreach (Article a in mArticleList) {
			if (!a.IsBought()) {
				AddButton(a.mWidth, a.mHeight, MainScript.GetTexture(a.mBuyButton), a.mMarket_ID);
			}
		}
		
		mScrollView.mScrollOffset = lastScroll;
	}
	
	void OnDestroy() {
		MainScript.RemovePurchaseUpdateListener(this);
	}
	
	void AddButton(float width, float height, Texture t, string article) {
		// Buttons stack at x=30, starting at y=30, each one 20 below the last. The restore button
		// sits at 30 and the first article at 110.
		GScrollView.ScrollButton sb = mScrollView.AddButton(new Rect(30, mYPos, width, height), t, this);
		mButtons.Add(sb, article);
		mYPos += height + ButtonDist;
	}
	
	
	
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) || BoughtEverything()) {
			Destroy(mScrollView);
			Destroy(this);
			MainScript.PopAdPage();
			MainScript.mCurrentMenuDepth --;
		}
	}
	
	public void PurchaseUpdated (Article a) {
		CreateMenu();
	}
	
	public void ScrollButtonClicked(GScrollView.ScrollButton sb) {
		// The key is the market id, or RestoreItemsKey for the restore button.
		string article = mButtons[sb];
		if (article == RestoreItemsKey) {
			MainScript.RestoreShopItems();
		} else {
			mArticleDictionary[article].Buy();	
		}
	}
}
