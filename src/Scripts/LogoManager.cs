/*
 * Runs the intro. Start launches LogoIntro, which loads data, fades the logo in and out, and
 * starts the app helper, whose completion callback sets up analytics, ads and purchases. LogoIntro
 * then fades the title in and moves to the lobby on its own 3 seconds later. OnClickGameScene can
 * go sooner, but only once the title is fully shown and the privacy and EULA flags are set. Both
 * paths show the loading screen and start EnterGame, which loads the lobby scene asynchronously
 * after half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class LogoManager : MonoBehaviour
{
	[SerializeField]
	CanvasGroup logoIntro_ = null;
    [SerializeField]
    CanvasGroup titleIntro_ = null;
	bool introLoadComplete_ = false;
	bool checkPrivacy_ = false;
	bool checkEULA_ = false;

	void Start()
	{
		if (Application.isMobilePlatform)
		{
			TORREREN_AppHelper.Instance.AppsFlyer_SendInfo("YOUR_APPSFLYER_DEV_KEY", "YOUR_APPLE_APP_ID", "com.example.chasegame");
		}

		StartCoroutine("LogoIntro");
	}

	IEnumerator LogoIntro()
	{
		GameDataManager.Instance.InitXMLData();

		// At 0.025 per frame the logo reaches full alpha in about 40 frames.
		while (logoIntro_.alpha != 1f)
		{
			logoIntro_.alpha += 0.025f;
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		while (logoIntro_.alpha > 0)
		{
			logoIntro_.alpha -= 0.025f;
			yield return null;
		}
		
		TORREREN_AppHelper.Instance.InitHelper("YOUR_HELPER_APP_ID", CompleteTORRERENHelper);

        while (titleIntro_.alpha != 1f)
        {
            titleIntro_.alpha += 0.02f;
            yield return null;
        }

		// From here OnClickGameScene may proceed, provided both consent flags are set.
		introLoadComplete_ = true;

		yield return new WaitForSeconds(3f);

        LoadingManager.instance_.Loading();
        StartCoroutine("EnterGame");
		yield return null;
	}

	/// <summary>
	/// Runs when the helper reports ready. Purchases are initialised with Check_UnFinishedPurchase
	/// as the callback for pending ones.
	/// </summary>
	void CompleteTORRERENHelper()
	{
		//FaceBook Init
		TORREREN_AppHelper.Instance.FB_Init();

		//GPGS Init
		TORREREN_AppHelper.Instance.Init_GPGS_AGC(null);

		//MoreApp
		TORREREN_AppHelper.Instance.Init_MoreGame(Screen.width);

		//InterstitialAd
		TORREREN_AppHelper.Instance.Init_AdMobInterstitialAds("YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ANDROID", "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_IOS");

		//RewardAd
		TORREREN_AppHelper.Instance.Init_AdMobRewardAds("YOUR_ADMOB_REWARD_UNIT_ID_ANDROID", "YOUR_ADMOB_REWARD_UNIT_ID_IOS");

		GoogleMobileAds.Api.Mediation.AppLovin.AppLovin.Initialize();

		//IAP
		TORREREN_AppHelper.Instance.IAP_Init(GameDataManager.Instance.IAPList, Check_UnFinishedPurchase);

		//AnalyticsApp_Open
		if (GameDataManager.Instance.GetPlayerData.AppOpenCnt_ == 0)
		{
			// A zero open count marks the first launch; the count is raised just below, after the
			// event is logged.
			TORREREN_AppHelper.Instance.FB_LogEvent("App_Open_First");
		}
		else
		{
			TORREREN_AppHelper.Instance.FB_LogEvent("App_Open");
		}

		GameDataManager.Instance.GetPlayerData.AppOpenCnt_++;
	}

	/// <summary>
	/// Completes a purchase left pending and grants its product through BuyIAPCheck. Any other
	/// result, or a null product, does nothing.
	/// </summary>
	void Check_UnFinishedPurchase(TORREREN_AppHelper.PurchaseResult _ckResult, UnityEngine.Purchasing.Product _UnFinish)
	{
		if (_ckResult == TORREREN_AppHelper.PurchaseResult.Remaining_Purchase && _UnFinish != null)
		{
			string productId = _UnFinish.definition.id;
			string purchageData = _UnFinish.receipt;

			TORREREN_AppHelper.Instance.IAP_FinishPurchase(productId);
			GameDataManager.Instance.BuyIAPCheck(productId);
		}
	}

	public void OnClickGameScene()
	{
		if (titleIntro_.alpha != 1f || !introLoadComplete_ || !checkPrivacy_ || !checkEULA_)
			return;

		LoadingManager.instance_.Loading();
		StartCoroutine("EnterGame");
	}

	IEnumerator EnterGame()
	{
		yield return new WaitForSeconds(0.5f);
		SceneManager.LoadSceneAsync("LobbyHome");
	}

	public void OnClickPolicyText()
	{
		// A Korean system language gets the Korean page; any other language gets the English one.
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			Application.OpenURL("https://policy.example/privacy/ko");
		}
		else
		{
			Application.OpenURL("https://policy.example/privacy/en");
		}
	}

	public void OnClickEULAText()
	{
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			Application.OpenURL("https://policy.example/eula/ko");
		}
		else
		{
			Application.OpenURL("https://policy.example/eula/en");
		}
	}
}
