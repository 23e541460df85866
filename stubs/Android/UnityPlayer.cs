// Stand-in for the game's Android activity (ads, billing, analytics, rating, preference backup):
// a service that is not rebuilt. It answers each method that MainScript calls through
// UnityPlayer.currentActivity, and the engine's Java bridge prints each call. Billing answers
// unpaid: an article is bought only when a test's own call to MarkBought says so.
using System.Collections.Generic;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static GameActivity currentActivity = new GameActivity();
	}

	public class GameActivity
	{
		const int BannerWidth = 320;
		const int BannerHeight = 50;

		bool mAdUnitEnabled;
		bool mPageAllowsAds;
		List<string> mUpdatedItems = new List<string>();
		HashSet<string> mBought = new HashSet<string>();

		public void setPageUnity(string page, bool allowAds, bool dontRemoveAds) { mPageAllowsAds = allowAds; }
		public void enableAdUnitUnity() { mAdUnitEnabled = true; }
		public void disableAdUnitUnity() { mAdUnitEnabled = false; }
		public bool isAdShownUnity() { return mAdUnitEnabled && mPageAllowsAds; }
		public int getAdWidthUnity() { return BannerWidth; }
		public int getAdHeightUnity() { return BannerHeight; }
		public void trackEventUnity(string category, string action, string label, int value) { }
		public void rateItUnity() { }
		public void exportPreferencesUnity() { }
		public void buyCraneMissionsUnity(string adIdentifier) { }
		public void considerFullscreenAdUnity() { }
		public void restorePurchasesUnity() { mUpdatedItems.AddRange(mBought); }
		public void purchaseArticleUnity(string articleId) { mUpdatedItems.Add(articleId); }
		public bool hasUpdatedItemUnity() { return mUpdatedItems.Count > 0; }
		public bool isArticleBoughtUnity(string articleId) { return mBought.Contains(articleId); }
		public bool isBillingSupportedUnity() { return true; }
		public bool unlockAllUnity() { return false; }
		public string getVersionNameUnity() { return "1.0"; }

		public string popLastUpdatedItemUnity()
		{
			string id = mUpdatedItems[mUpdatedItems.Count - 1];
			mUpdatedItems.RemoveAt(mUpdatedItems.Count - 1);
			return id;
		}

		// For tests only: the store reports this article bought.
		public void MarkBought(string articleId)
		{
			mBought.Add(articleId);
			mUpdatedItems.Add(articleId);
		}

		internal void Reset()
		{
			mAdUnitEnabled = false;
			mPageAllowsAds = false;
			mUpdatedItems.Clear();
			mBought.Clear();
		}
	}
}
