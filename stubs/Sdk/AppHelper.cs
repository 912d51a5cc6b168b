// Stand-in for the app-helper SDK (GOSHelper.GOS_AppHelper, which the scripts also call TORREREN_AppHelper) and for
// Unity IAP's Product. Analytics, achievements and leaderboards print one line each; billing answers unpaid unless a
// test sets paidProduct_; ads are always available; sign-in is a guest; the ranking server keeps each nickname's best
// for this run; the app-config server is config.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition { public string id; }
	/// <summary>
	/// Unity IAP's Product exposes definition and receipt as read-only properties; here they are
	/// plain fields that any code can set.
	/// </summary>
	public class Product
	{
		public ProductDefinition definition = new ProductDefinition();
		public string receipt;
	}
}

namespace GOSHelper
{
	public class GOS_AppHelper : MonoBehaviour
	{
		public enum PurchaseResult { Complete, Cancel, Failed, SignatureInvalid, NotInitialized, Remaining_Purchase }

		static GOS_AppHelper instance_;
		public static GOS_AppHelper Instance
		{
			get
			{
				if (instance_ == null)
				{
					var go = new GameObject("GOS_AppHelper");
					instance_ = go.AddComponent<TORREREN_AppHelper>();
					DontDestroyOnLoad(go);
				}
				return instance_;
			}
		}

		public string TORREREN_Nickname = "Guest";
		public bool isVideoAdsAble = true, isViewInterAdsAble = true, isLoadedMoreGame = true, isShowMoreGame;
		// A paid purchase not yet finished. Only a test sets it.
		public Product paidProduct_;
		readonly Dictionary<string, int> best_ = new Dictionary<string, int>();

		static void Log(string line) { Console.WriteLine("[AppHelper] " + line); }

		public void InitHelper(string appId, Action onComplete) { onComplete(); }
		public void FB_Init() { }
		public void Init_GPGS_AGC(Action<bool> onComplete) { }
		public void Init_MoreGame(int screenWidth) { }
		public void Init_AdMobInterstitialAds(string androidId, string iosId) { }
		public void Init_AdMobRewardAds(string androidId, string iosId) { }

		public void AppsFlyer_SendInfo(string devKey, string appId, string packageName) { Log("AppsFlyer " + packageName); }
		public void FB_LogEvent(string eventName, string key = null, object value = null) { Log(string.Join(" ", "FB", eventName, key, value)); }
		public void FA_LogEvent(string eventName) { Log("FA " + eventName); }
		public void GPGS_AGC_UnlockAchievement(string id, double progress) { Log("Achievement " + id); }
		public void GPGS_AGC_SendLeaderboardScore(long score, string id) { Log("Leaderboard " + id + " " + score); }

		public void IAP_Init(Dictionary<string, bool> products, Action<PurchaseResult, Product> onUnfinished) { Answer(null, PurchaseResult.Remaining_Purchase, onUnfinished); }
		public void IAP_BuyProductID(string productId, Action<PurchaseResult, Product> onResult) { Answer(productId, PurchaseResult.Complete, onResult); }
		public void IAP_RestorePurchase(Action<PurchaseResult, Product> onResult) { Answer(null, PurchaseResult.Complete, onResult); }
		public void IAP_FinishPurchase(string productId)
		{
			if (paidProduct_ != null && paidProduct_.definition.id == productId) paidProduct_ = null;
		}
		void Answer(string productId, PurchaseResult paid, Action<PurchaseResult, Product> onResult)
		{
			if (paidProduct_ != null && (productId == null || productId == paidProduct_.definition.id)) onResult(paid, paidProduct_);
			else onResult(PurchaseResult.Failed, null);
		}

		public void ShowRewardedAds(Action<bool> onResult)
		{
			Log("RewardedAds");
			onResult(true);
		}
		public void ShowInterAds() { Log("InterAds"); }
		public void ShowPopup_MoreGame()
		{
			isShowMoreGame = true;
			Log("MoreGame");
		}
		public void Close_MoreGame() { isShowMoreGame = false; }

		public void Rank_BestUpdate(int score)
		{
			best_.TryGetValue(TORREREN_Nickname, out int old);
			best_[TORREREN_Nickname] = Math.Max(old, score);
		}
		public void Rank_ListRealtimeByCount(int count, Action<bool, Dictionary<string, object>> onResult)
		{
			List<object> top = best_.OrderByDescending(p => p.Value).Take(count)
				.Select((p, i) => (object)new Dictionary<string, object> { { "rank", i + 1 }, { "nickname", p.Key }, { "accPoint", p.Value } }).ToList();
			onResult(true, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "top", top } } } });
		}

		public void NetRequestUrl(string url, object data, Action<bool, object> onResult)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "config.json");
			if (File.Exists(file)) onResult(true, JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file)));
			else onResult(false, null);
		}
	}
}

public class TORREREN_AppHelper : GOSHelper.GOS_AppHelper { }
