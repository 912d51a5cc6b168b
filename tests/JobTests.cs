/*
 * Runs the game end to end, one xUnit fact per job, each on a fresh Play that boots the program on
 * its own save folder and moves it forward with typed host commands such as click, touch, key and
 * wait. Tests read the game's state in three ways: through Play's lookups of objects by name,
 * through the game's managers and singletons, and through console output captured around a step.
 * The private helpers at the top turn the car's yaw, the current check point, the mission counter
 * and the speed into numbers. Drive steers toward check points the way a player would. Most tests
 * first reach the lobby or a race, because later steps rely on the scenes and managers those
 * create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

// One test for each job of ../shared/JOBS.md, in its order.
public class JobTests
{
	/// <summary>
	/// Local yaw in degrees as Unity reports it, from 0 to 360, so a difference of two headings
	/// needs wrapping before it reads as a turn.
	/// </summary>
	static float Heading { get { return Car.transform.localEulerAngles.y; } }
	/// <summary>
	/// Signed change of heading since from, wrapped into -180 to 180. Adding 540 keeps the operand
	/// positive, because C#'s % keeps the sign of a negative left side. Example: heading 10 and
	/// from 350 give (-340 % 360 + 540) % 360 - 180 = 20.
	/// </summary>
	static float Turned(float from) { return ((Heading - from) % 360 + 540) % 360 - 180; }
	/// <summary>
	/// Get prefers an active copy, so this follows the live check point rather than a hidden one.
	/// </summary>
	static CheckPoint Point { get { return Get("CheckPoint(Clone)").GetComponent<CheckPoint>(); } }
	/// <summary>
	/// Missions done so far, read from the map manager's check point counter.
	/// </summary>
	static int Missions { get { return MapManager.instance_.CurrentCheckPointCnt; } }
	/// <summary>
	/// Taken from the rigidbody velocity, so sideways and backward motion count as speed too.
	/// </summary>
	static float Speed { get { return Car.GetComponent<Rigidbody>().velocity.magnitude; } }

	/// <summary>
	/// Distance the car moves in half a second. Because it waits itself, every call also spends 0.5
	/// s of the run.
	/// </summary>
	static float Covered(Play p)
	{
		Vector3 from = Car.transform.position;
		p.Do("wait 0.5");
		return (Car.transform.position - from).magnitude;
	}

	// Steers toward the check point and boosts when the gauge is full, as a player would, until that many missions are done.
	static bool Drive(Play p, int missions)
	{
		// Runs for up to Until's default of 40 s. Each frame it steers and then returns true only
		// when the counter equals missions exactly.
		return p.Until(() =>
		{
			// Atan2(x, z) gives the bearing to the check point in the same yaw convention as
			// Heading, with 0 along +z. Negating Turned then yields the bearing minus the heading.
			Vector3 to = MapManager.instance_.CheckPointPosition - Car.transform.position;
			float turn = -Turned(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
			// A touch at x 1000 raises the heading and one at x 200 lowers it, as the steering
			// test checks. Within the 8 degree band a bare touch lets go, so small errors are left
			// alone.
			p.Do(turn > 8 ? "touch 1000 360" : turn < -8 ? "touch 200 360" : "touch");
			// The fill must be exactly 1, in line with the rule that a boost works only on a full
			// gauge.
			if (Fill("turboImage_") == 1f) p.Do("click GameUIManager CharacterBoost");
			return Missions == missions;
		});
	}

	/// <summary>
	/// Reads the sound manager's private effectKeyList_ through reflection. Keys start with
	/// Sounds/, then the clip name, then #, so the # keeps a clip from matching a longer name that
	/// begins with it.
	/// </summary>
	static bool Played(string clip)
	{
		var keys = (List<string>)typeof(SoundManager).GetField("effectKeyList_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.s_Inst);
		return keys.Any(k => k.StartsWith("Sounds/" + clip + "#"));
	}

	[Fact]
	public void StartUpFadesInInitialisesTheHelperAndLoadsTheLobby()
	{
		using var p = new Play();
		// 0.3 s after boot the logo is in the middle of its fade, so its alpha lies strictly
		// between 0.1 and 0.9.
		p.Do("wait 0.3");
		Assert.InRange(Get("logoIntro_").GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
		// Output swaps Console.Out only for these 3 s, so the first-open analytics line must be
		// logged inside that window. The fresh save folder is why the open count is 1.
		string log = Output(() => p.Do("wait 3"));
		Assert.Contains("FB App_Open_First", log);
		Assert.Equal(1, Data.AppOpenCnt_);
		Assert.InRange(Get("titleIntro_").GetComponent<CanvasGroup>().alpha, 0.1f, 1f);
		p.Lobby();
	}

	[Fact]
	public void PolicyAndEulaLinksOpenThePageForTheSystemLanguage()
	{
		using var p = new Play();
		// Before the language is changed, both links open the English pages. After the switch to
		// Korean, only the language part of each path is checked.
		string english = Output(() => p.Do("click LogoManager OnClickPolicyText", "click LogoManager OnClickEULAText"));
		Application.systemLanguage = SystemLanguage.Korean;
		string korean = Output(() => p.Do("click LogoManager OnClickPolicyText", "click LogoManager OnClickEULAText"));
		Assert.Contains("OpenURL https://policy.example/privacy/en", english);
		Assert.Contains("OpenURL https://policy.example/eula/en", english);
		Assert.Contains("privacy/ko", korean);
		Assert.Contains("eula/ko", korean);
	}

	[Fact]
	public void LobbyShowsGoldTheSelectedCarAndReadsTheRemoteConfig()
	{
		using var p = new Play();
		p.Lobby();
		// A fresh save starts with 0 gold and the first car, whose HP and speed bars fill to 0.4
		// and 0.3. Each upgrade image shows one grade ahead, 0.1 further. Precision 3 compares the
		// fills after rounding to three decimals.
		Assert.Equal("0", Text("myGold_"));
		Assert.Equal("STREET RIDER", Text("carName_"));
		Assert.Equal("PISTOL", Text("gunType_"));
		Assert.Equal(0.4f, Fill("hpImage_"), 3);
		Assert.Equal(0.5f, Fill("hpUpgradeImage_"), 3);
		Assert.Equal(0.3f, Fill("speedImage_"), 3);
		Assert.Equal(0.4f, Fill("speedUpgradeImage_"), 3);
		Assert.True(Shown("playBtnObj_"));
		Assert.False(Shown("buyBtnObj_"));
		// interad_ 1, review_ 2 and moregame_ 3 line up with plays 1, 2 and 3 in the
		// back-from-game test.
		Assert.Equal(new[] { 3, 2, 1 }, new[] { Data.moregame_, Data.review_, Data.interad_ });
		Assert.Equal("Lobby_bgm", Music);
	}

	[Fact]
	public void CarouselWrapsAroundBothEndsAndKeepsTheChoice()
	{
		using var p = new Play();
		p.Lobby().Do("click LoobyUIManager SelectCarLeft", "wait 0.5");
		// Left from the first car wraps to index 8, the last car. It is not owned, so the buy
		// button takes the place of play.
		Assert.Equal("HYPER", Text("carName_"));
		Assert.Equal(8, GameDataManager.Instance.SelectCar);
		Assert.True(Shown("buyBtnObj_"));
		// Two rights go from 8 to 0 and then to 1. 0.1 s after the second, the old and new car are
		// both active, so the swap overlaps.
		p.Do("click LoobyUIManager SelectCarRight", "wait 0.5", "click LoobyUIManager SelectCarRight", "wait 0.1");
		Assert.Equal(2, Engine.Objects.Count(o => o.name == "Car(Clone)" && o.activeSelf));
		p.Do("wait 0.4");
		// Once the swap has finished, the choice stays on index 1 along with that car's own gun.
		Assert.Equal("PICKUP", Text("carName_"));
		Assert.Equal("HEAVY PISTOL", Text("gunType_"));
		Assert.Equal(1, GameDataManager.Instance.SelectCar);
	}

	[Fact]
	public void UpgradesRaiseTheGradeForGold()
	{
		using var p = new Play();
		p.Lobby();
		// 40000 gold pays 12800 for the first HP grade, leaving 27200, shown with a thousands
		// separator under the invariant culture. Both HP bars move up 0.1.
		GameDataManager.Instance.MyGold = 40000;
		p.Do("click LoobyUIManager OnClickHPUpgrade");
		Assert.Equal(1, Data.hpGradeList_[0]);
		Assert.Equal("27,200", Text("myGold_"));
		Assert.Equal(0.5f, Fill("hpImage_"), 3);
		Assert.Equal(0.6f, Fill("hpUpgradeImage_"), 3);
		// The speed upgrade also costs 12800, leaving 14400. The next HP grade costs 25600, so
		// that click is refused and both the grade and the gold stay put.
		p.Do("click LoobyUIManager OnClickSpeedUpUpgrade", "click LoobyUIManager OnClickHPUpgrade");
		Assert.Equal(1, Data.speedGradeList_[0]);
		Assert.Equal(1, Data.hpGradeList_[0]);
		Assert.Equal(14400u, GameDataManager.Instance.MyGold);
	}

	[Fact]
	public void BuyingACarWithGold()
	{
		using var p = new Play();
		p.Lobby().Do("click LoobyUIManager SelectCarRight", "wait 0.5");
		// PICKUP costs 2000, so 1999 gold does not open the popup while 5000 does. The false
		// argument takes the gold path; the in-app test passes true.
		GameDataManager.Instance.MyGold = 1999;
		p.Do("click LoobyUIManager OnClickBuyCar false");
		Assert.False(Shown("buyObject_"));
		GameDataManager.Instance.MyGold = 5000;
		p.Do("click LoobyUIManager OnClickBuyCar false");
		Assert.True(Shown("buyObject_"));
		Assert.Equal("PICKUP", Text("buyCarName_"));
		Assert.Equal("2,000", Text("buyCarGold_"));
		// Confirming takes the price (5000 - 2000 = 3000), gives the car, logs the first collector
		// achievement and closes the popup.
		string log = Output(() => p.Do("click LoobyUIManager OnClickPopupButCar"));
		Assert.True(GameDataManager.Instance.CurrentGetCar());
		Assert.Equal(3000u, GameDataManager.Instance.MyGold);
		Assert.Contains("achievement_car_collector_1", log);
		Assert.True(Shown("playBtnObj_"));
		Assert.False(Shown("popupUIObject_"));
	}

	[Fact]
	public void InAppPurchaseGrantsWhatIsPaid()
	{
		using var p = new Play();
		p.Lobby().Do("click LoobyUIManager SelectCarRight", "wait 0.5");
		// Each purchase reads paidProduct_, so it is set before every click that buys.
		TORREREN_AppHelper.Instance.paidProduct_ = Paid("gangstarvscops.unlockcar1.aos");
		p.Do("click LoobyUIManager OnClickBuyCar true");
		Assert.True(GameDataManager.Instance.CurrentGetCar());
		Assert.True(Shown("playBtnObj_"));
		// The no-ads purchase sets buyNoAds_, which the race at the end relies on.
		TORREREN_AppHelper.Instance.paidProduct_ = Paid("gangstarvscops.noads.android");
		p.Do("click LoobyUIManager NoAdsIAP");
		Assert.True(Data.buyNoAds_);
		p.Do("click LoobyUIManager SelectCarRight", "wait 0.5");
		// Restore grants the car shown after moving right again, index 2, here with an iOS product
		// id.
		TORREREN_AppHelper.Instance.paidProduct_ = Paid("gangstarvscops.unlockcar2.ios");
		p.Do("click LoobyUIManager IOS_Restore_NonConsumable");
		Assert.True(GameDataManager.Instance.CurrentGetCar());
		Assert.True(Shown("playBtnObj_"));
		// Play 1 is one where the config asks for an interstitial (job 11's test sees it unpaid).
		string back = Output(() => p.Race().Do("click GameUIManager OnClickLobbyBackBtn", "wait 0.1"));
		Assert.Equal(1, GameDataManager.Instance.PlayCnt);
		Assert.DoesNotContain("InterAds", back);
	}

	[Fact]
	public void RankingShowsMyBestAndTheTopList()
	{
		// A device whose culture writes a decimal comma; no best time yet is a whole number of seconds.
		using var p = new Play("de-DE");
		p.Lobby().Do("click LoobyUIManager OnClickRanking");
		Assert.Equal("00:00:00", Text("myTime_"));
		p.Do("click LoobyUIManager OnClickPopupClose").Race();
		// The car drives by itself, so the first mission completes without steering, within
		// Until's default 40 s.
		Assert.True(p.Until(() => Missions == 1));
		p.Busted().Do("click GameUIManager OnClickBustedResult");
		string time = Text("resultTime_");
		p.Do("click GameUIManager OnClickLobbyBackBtn").Lobby().Do("click LoobyUIManager OnClickRanking");
		Assert.Equal("Guest", Text("myNickname_"));
		Assert.Equal("1", Text("myMission_"));
		// Times read as minutes, seconds and hundredths, so this pattern accepts any game under a
		// minute.
		Assert.Matches(@"^00:\d\d:\d\d$", time);
		Assert.Equal(time, Text("myTime_"));
		Transform item = Get("rankItemResource_(Clone)").transform;
		Assert.Equal("Guest", item.Find("nicknameText_").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("1", item.Find("missionCntText_").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(Text("myTime_"), item.Find("timeText_").GetComponent<UnityEngine.UI.Text>().text);
		// Rank 1 leaves its rank text empty; RankingReadsEachLengthOfScoreAsItsTime shows the
		// first three rows empty and numbers from the fourth.
		Assert.Equal("", item.Find("rankText_").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void OptionsShowTheSavedSoundSettings()
	{
		using var p = new Play();
		p.Lobby();
		// bgm_ is changed in the save data directly. The option popup shows it when opened, while
		// sfx_ keeps its default of on.
		Data.bgm_ = false;
		p.Do("click LoobyUIManager OnClickOption");
		Assert.True(Shown("optionObj_"));
		Assert.True(Shown("bgmOffObject_"));
		Assert.False(Shown("bgmOnObject_"));
		Assert.True(Shown("sfxOnObject_"));
		Assert.False(Shown("sfxOffObject_"));
		p.Do("click LoobyUIManager OnClickPopupClose");
		Assert.False(Shown("optionObj_"));
		Assert.False(Shown("popupUIObject_"));
	}

	[Fact]
	public void FirstRaceShowsHowToPlayThenFadesIntoTheGame()
	{
		using var p = new Play();
		// PlayCnt is counted at the start click, before the scene changes. The first play opens
		// how to play and stays in the lobby.
		p.Lobby().Do("click LoobyUIManager OnCilckRaceStart", "wait 1");
		Assert.Equal(1, GameDataManager.Instance.PlayCnt);
		Assert.True(Shown("howToPlayObj_"));
		Assert.Equal("LobbyHome", Engine.Scene);
		// Closing it starts a fade whose alpha is between 0.1 and 1 after 0.3 s, and the scene
		// must switch within a further second.
		p.Do("click popupUIObject_ OnClickHowToPlayClose", "wait 0.3");
		Assert.InRange(Get("fadeInBG_").GetComponent<UnityEngine.UI.Image>().color.a, 0.1f, 1f);
		Assert.True(p.Until(() => Engine.Scene == "InGame", 1));
		p.Do("click GameUIManager OnClickLobbyBackBtn");
		// On the second start no how-to-play appears and the game scene loads directly.
		p.Lobby().Do("click LoobyUIManager OnCilckRaceStart", "wait 0.1");
		Assert.False(Shown("howToPlayObj_"));
		Assert.True(p.Until(() => Engine.Scene == "InGame", 1));
	}

	[Fact]
	public void BackFromAGameShowsTheAdTheReviewOrTheMoreGamePage()
	{
		using var p = new Play();
		p.Race();
		// shown[i] collects the console output of the back click in play i + 1, with Review
		// appended when the review popup is up.
		var shown = new List<string>();
		for (int play = 1; play <= 3; play++)
		{
			if (play > 1)
			{
				// Closes the lobby popup before starting, then waits up to 2 s for the game scene.
				p.Lobby().Do("click LoobyUIManager OnClickPopupClose", "click LoobyUIManager OnCilckRaceStart");
				Assert.True(p.Until(() => Engine.Scene == "InGame", 2));
			}
			shown.Add(Output(() => p.Do("click GameUIManager OnClickLobbyBackBtn", "wait 0.1")) + (Shown("reviewObj_") ? "Review" : ""));
		}
		Assert.Contains("InterAds", shown[0]);
		// Splitting on newlines leaves Review as the last piece only when the review popup was up
		// and the captured log was empty or ended in a newline.
		Assert.Equal("Review", shown[1].Split('\n').Last());
		Assert.Contains("MoreGame", shown[2]);
	}

	[Fact]
	public void BackKeyClosesPausesLeavesAndQuits()
	{
		using var p = new Play();
		// In the lobby, Escape first closes the option popup.
		p.Lobby().Do("click LoobyUIManager OnClickOption", "key Escape");
		Assert.False(Shown("popupUIObject_"));
		// In a race, Escape turns pause on and then off again.
		p.Race().Do("key Escape");
		Assert.True(GameUIManager.instance_.isPause);
		p.Do("key Escape");
		Assert.False(GameUIManager.instance_.isPause);
		// On the busted screen Escape opens the result. The next Escape leaves for the lobby,
		// where Escape quits the program.
		p.Busted().Do("key Escape");
		Assert.True(Shown("resultObj_"));
		p.Do("key Escape");
		p.Lobby().Do("key Escape");
		Assert.True(Engine.Quit);
	}

	[Fact]
	public void ButtonPressShowsItsLookAndHoldsTheSteering()
	{
		using var p = new Play();
		// activeSelf ignores the parents, so this reads howToPlayObj_'s own flag even when its
		// parent is hidden.
		p.Lobby().Do("click LoobyUIManager OnClickBtnDown popupUIObject_");
		Assert.True(Get("howToPlayObj_").activeSelf);
		p.Do("click LoobyUIManager OnClickBtnUp popupUIObject_");
		Assert.False(Get("howToPlayObj_").activeSelf);
		p.Race();
		float heading = Heading;
		// While a button is held, the right-side touch does not steer. After 0.5 s the turn must
		// round to 0 at one decimal, meaning under 0.05 degree.
		p.Do("click GameUIManager OnBtnDown reviewObj_", "touch 1200 360", "wait 0.5");
		Assert.True(Shown("reviewObj_"));
		Assert.Equal(0, Turned(heading), 1);
		// Releasing the button lets the touch that is still held steer the car.
		p.Do("click GameUIManager OnBtnUp reviewObj_", "wait 0.5");
		Assert.False(Shown("reviewObj_"));
		Assert.True(Turned(heading) > 10);
	}

	[Fact]
	public void GameStartsWithTheSelectedCarAndTheFirstPickupNearby()
	{
		using var p = new Play();
		p.Lobby();
		// 20000 gold buys the first HP grade, so the race starts at 5 of 5 HP.
		GameDataManager.Instance.MyGold = 20000;
		p.Do("click LoobyUIManager OnClickHPUpgrade").Race().Do("wait 0.1");
		Assert.Equal("5/5", Text("hpText_"));
		Assert.Equal("Game_Mission_Prev", Music);
		// The first check point sits under Point60 and is green before the pickup; the pickup test
		// sees it turn red.
		Assert.Equal("Point60", Point.transform.parent.name);
		Assert.Equal(Color.green, Point.GetComponent<MeshRenderer>().sharedMaterial.color);
		Assert.True(Shown("dollarMark_"));
		Assert.True(Shown("HumanPackage(Clone)"));
		Assert.True(Shown("navigationTrans_"));
		Assert.Matches(@"^\d+m$", Text("navigationDistance_"));
		// 0.1 s in, the turbo gauge has begun filling but is not yet half full.
		Assert.InRange(Fill("turboImage_"), 0.01f, 0.5f);
	}

	[Fact]
	public void CarDrivesItselfTouchesSteerAndTwoTouchesReverse()
	{
		using var p = new Play();
		p.Race();
		// With no touch the car moves by itself: in 0.3 s its displacement along its own forward
		// axis exceeds 5 units.
		Vector3 from = Car.transform.position;
		p.Do("wait 0.3");
		Assert.True(Vector3.Dot(Car.transform.position - from, Car.transform.forward) > 5);
		float heading = Heading;
		// A touch at x 1000 raises the heading by more than 10 degrees, and one at x 200 lowers it
		// by more than 10.
		p.Do("touch 1000 360", "wait 0.3");
		Assert.True(Turned(heading) > 10);
		heading = Heading;
		p.Do("touch 200 360", "wait 0.3");
		Assert.True(Turned(heading) < -10);
		// Two touches at once reverse the car: after 1 s the velocity along forward is below -5.
		p.Do("touch 600 360 600 360", "wait 1");
		Assert.True(Vector3.Dot(Car.GetComponent<Rigidbody>().velocity, Car.transform.forward) < -5);
	}

	[Fact]
	public void TurboBoostsOnlyWhenTheGaugeIsFull()
	{
		using var p = new Play();
		// With the gauge not full, the boost click shows no effect.
		p.Race().Do("click GameUIManager CharacterBoost");
		Assert.False(Shown("turboEffect_"));
		// Backing up while the gauge fills leaves the ground ahead for the boost.
		p.Do("touch 300 360 1000 360");
		// Allows up to 10 s for the gauge to fill. A bare touch then releases both fingers, and
		// 1.5 s lets the speed settle before it is measured.
		Assert.True(p.Until(() => Fill("turboImage_") == 1f, 10));
		p.Do("touch", "wait 1.5");
		// before is measured over 0.5 s at normal speed, and own is read right after it.
		float before = Covered(p), own = Speed;
		p.Do("click GameUIManager CharacterBoost");
		Assert.Equal(0f, Fill("turboImage_"));
		Assert.True(Shown("turboEffect_"));
		// Boosted, the car covers more than 1.2 times the distance and runs more than 1.5 times as
		// fast. Since Covered spends 0.5 s, the effect is checked off 3.1 s after the boost.
		Assert.True(Covered(p) > before * 1.2f);
		Assert.True(Speed > own * 1.5f);
		p.Do("wait 2.6");
		Assert.False(Shown("turboEffect_"));
		p.Do("wait 3");
		// 3 s later the speed is back within 20% of its normal value.
		Assert.InRange(Speed, own * 0.8f, own * 1.2f);
	}

	[Fact]
	public void PickupStartsTheEscape()
	{
		using var p = new Play("de-DE");
		p.Race().Do("wait 0.1");
		// Before the pickup, the escape clock is hidden.
		Assert.False(Shown("gameTimeText_"));
		p.Pickup();
		// The police sound's key must appear within 2.5 s of the pickup.
		Assert.True(p.Until(() => Played(Defines.STATIC_DATA.SOUND_POLICE_RATIO), 2.5f));
		Assert.True(Shown("gameTimeText_"));
		// The clock reads minutes, seconds and hundredths, so 00:01 or 00:02 means 1.00 to 2.99 s.
		// The pattern also rules out a decimal comma under de-DE.
		Assert.Matches(@"^00:0[12]:\d\d$", Text("gameTimeText_"));
		Assert.Equal("Escaper", Music);
		Assert.True(Police > 0);
		// After the pickup the check point turns red for the drop-off and the package is gone.
		Assert.Equal(Color.red, Point.GetComponent<MeshRenderer>().sharedMaterial.color);
		Assert.False(Shown("HumanPackage(Clone)"));
		Assert.Equal("500", Text("rewardText_r"));
	}

	[Fact]
	public void DropOffCompletesTheMissionWithItsReward()
	{
		using var p = new Play();
		p.Race().Pickup();
		float hp = 0;
		string reward = null;
		// hp and reward are overwritten every frame until the counter ticks, so they hold the
		// values from the frame just before the drop-off.
		Assert.True(p.Until(() =>
		{
			if (Missions == 1) return true;
			hp = Car.CurrentHP;
			reward = Text("rewardText_r");
			return false;
		}));
		// The drop-off heals one HP, capped at the maximum.
		Assert.Equal(Math.Min(hp + 1, Car.MaxHP), Car.CurrentHP);
		// After 1.1 s the mission counter and the total show the reward as it was at the drop-off,
		// and a new package is out.
		p.Do("wait 1.1");
		Assert.Equal("1", Text("missionCnt_"));
		Assert.Equal(reward, Text("totalReward_"));
		Assert.True(Shown("HumanPackage(Clone)"));
	}

	[Fact]
	public void PoliceSpawnAroundTheCarUpToTheMissionsNumberAndChaseIt()
	{
		using var p = new Play();
		p.Race().Pickup();
		// The first police car appears within 1 s. It stands 30 to 70 units from the car on the
		// ground plane; y is dropped before measuring.
		Assert.True(p.Until(() => Police == 1, 1));
		Vector3 away = EnemyManager.Instance.GetEnemyList[0].transform.position - Car.transform.position;
		Assert.InRange(new Vector3(away.x, 0, away.z).magnitude, 30, 70);
		// 0.6 s later a second one has come.
		p.Do("wait 0.6");
		Assert.Equal(2, Police);
		float nearest = 100;
		// The predicate always returns false, so this runs the full 5 s, 300 frames of 0.017 s.
		// Each frame it checks the count against enemyMaxCnt_ for the current mission number and
		// keeps the closest approach.
		p.Until(() =>
		{
			Assert.True(Police <= GameDataManager.Instance.GetCheckPointData(Missions).enemyMaxCnt_);
			nearest = Math.Min(nearest, EnemyManager.Instance.GetEnemyList.Min(e => (e.transform.position - Car.transform.position).magnitude));
			return false;
		}, 5);
		// The chase brings some police car within 10 units of the car.
		Assert.True(nearest < 10);
	}

	[Fact]
	public void CarShootsThePoliceInRange()
	{
		// The weapon's data read on a device whose culture writes a decimal comma: the pistol fires every 0.5 s.
		using var p = new Play("de-DE");
		p.Race().Pickup();
		// Waits up to 10 s for the first bullet.
		Assert.True(p.Until(() => Shown("FX_Bullet(Clone)"), 10));
		int shots = 0;
		// A shot is a frame where the effect is lit after an unlit one. flash starts true, so an
		// effect already lit when counting begins is not counted.
		bool flash = true;
		p.Until(() =>
		{
			if (Shown("gunFireEffect_") && !flash) shots++;
			flash = Shown("gunFireEffect_");
			return false;
		}, 1.2f);
		// At 0.5 s between shots, a 1.2 s window opening on a shot catches two new flashes, near
		// 0.5 s and 1.0 s.
		Assert.Equal(2, shots);
		// Hits bring some police car down to 1 HP or less with smoke, then to 0 with an explosion.
		Assert.True(p.Until(() => EnemyManager.Instance.GetEnemyList.Any(e => e.CurrentHP <= 1 && e.transform.Find("FX_Smoke").gameObject.activeSelf), 10));
		Assert.True(p.Until(() => EnemyManager.Instance.GetEnemyList.Any(e => e.CurrentHP <= 0 && e.transform.Find("ExplosionSmall").gameObject.activeSelf), 10));
	}

	[Fact]
	public void CrashesCostHpAndObstaclesBreakAndComeBack()
	{
		using var p = new Play();
		p.Race();
		// Driving by itself, the car reaches a palm tree within 10 s. The hit costs exactly one HP
		// and shows the break and minus-HP effects.
		Assert.True(p.Until(() => !Shown("PalmTree"), 10));
		Assert.Equal(Car.MaxHP - 1, Car.CurrentHP);
		Assert.True(Shown("sourceTreeDestroyEffect_01(Clone)"));
		Assert.True(Shown("MinusHPEffect_"));
		p.Do("wait 0.3");
		// 0.3 s after the hit, the car body's rim power is above zero.
		Assert.True(Get("baseTrans_").GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_RimPower") > 0);
		// Further crashes take HP below half, which shows hpDownEffect_.
		Assert.True(p.Until(() => Car.CurrentHP / Car.MaxHP < 0.5f, 10));
		Assert.True(Shown("hpDownEffect_"));
		// The broken tree comes back within 12 s.
		Assert.True(p.Until(() => Shown("PalmTree"), 12));
	}

	[Fact]
	public void BustedThenTheResultPaysTheCoinsAndTheBonus()
	{
		using var p = new Play();
		p.Race();
		Assert.True(p.Until(() => Missions == 1));
		// Circling for a while makes this first game a long one.
		p.Do("touch 1000 360", "wait 25", "touch").Busted();
		// Being busted stops the music.
		Assert.Null(Music);
		// score is the game's total reward. The result adds the 500 bonus for one mission, and the
		// fresh save started at 0 gold, so gold becomes score + 500.
		int score = int.Parse(Text("totalReward_"));
		string log = Output(() => p.Do("click GameUIManager OnClickBustedResult"));
		Assert.True(Shown("resultObj_"));
		Assert.Equal("1", Text("resultMissionCnt_"));
		Assert.Equal(Text("gameTimeText_"), Text("resultTime_"));
		Assert.Equal("500", Text("bonusText_"));
		Assert.Equal((uint)score + 500, GameDataManager.Instance.MyGold);
		Assert.Contains("Leaderboard leaderboard_mission 1", log);
		int[] time = Text("resultTime_").Split(':').Select(int.Parse).ToArray();
		// The driving-time leaderboard gets the result time in hundredths: 00:27:45 gives 0 * 6000
		// + 27 * 100 + 45 = 2745. The trailing newline stops a longer number from matching.
		Assert.Contains($"Leaderboard leaderboard_driving_time {time[0] * 6000 + time[1] * 100 + time[2]}\n", log);
		// The pro-gamer achievement is logged exactly when gold after the result reaches 1000.
		Assert.Equal(score + 500 >= 1000, log.Contains("achievement_progamer_1"));
		// After a program restart the gold and the best mission persist.
		p.Restart();
		p.Lobby();
		Assert.Equal((uint)score + 500, GameDataManager.Instance.MyGold);
		Assert.Equal(1, Data.bestMission_);
		// A later game with more missions in less time is the one the ranking shows.
		p.Do("click LoobyUIManager OnCilckRaceStart").Playing();
		Assert.True(Drive(p, 2));
		// Once two missions are done, releases the touch and waits to be busted.
		p.Do("touch").Busted();
		log = Output(() => p.Do("click GameUIManager OnClickBustedResult"));
		// This game is shorter, and no driving time is posted for it.
		Assert.DoesNotContain("leaderboard_driving_time", log);
		string shorter = Text("resultTime_");
		// Both times are zero-padded mm:ss:cc, so ordinal order is time order; for example,
		// 00:19:02 sorts before 00:27:45.
		Assert.True(string.CompareOrdinal(shorter, string.Join(":", time.Select(t => t.ToString("00")))) < 0);
		p.Do("click GameUIManager OnClickLobbyBackBtn").Lobby().Do("click LoobyUIManager OnClickRanking");
		Assert.Equal("2", Text("myMission_"));
		Assert.Equal(shorter, Text("myTime_"));
		Transform row = Get("rankItemResource_(Clone)").transform;
		Assert.Equal("2", row.Find("missionCntText_").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(shorter, row.Find("timeText_").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void EscapeTimeUnlocksTheFugitiveAchievementsOnceEach()
	{
		using var p = new Play();
		p.Race().Pickup();
		string log = Output(() =>
		{
			// Moves GamePlayTime back by 1, 4, 5 and 1 minutes, totals of 1, 5, 10 and 11, and
			// lets a frame pass after each step.
			foreach (float minutes in new[] { 1, 4, 5, 1 })
			{
				GameManager.instance_.GamePlayTime -= minutes * 60;
				p.Do("wait 0.1");
			}
		});
		// Each fugitive id must sit on exactly one line, so the last step unlocks none of them a
		// second time.
		foreach (string id in new[] { "achievement_fugitive_1", "achievement_fugitive_2", "achievement_fugitive_3" })
			Assert.Single(log.Split('\n'), line => line.Contains(id));
	}

	[Fact]
	public void PauseStopsTimeAndSwitchesTheSound()
	{
		using var p = new Play();
		// Pausing freezes the car: its position is unchanged after 1 s.
		p.Race().Do("click GameUIManager OnClickPause true");
		Vector3 at = Car.transform.position;
		p.Do("wait 1");
		Assert.Equal(at, Car.transform.position);
		Assert.True(Shown("pauseObj_"));
		Assert.True(Shown("bgmOnObject_"));
		// The BGM toggle stops the music, and toggling it back restarts the in-game track.
		p.Do("click GameUIManager OnClickBGM");
		Assert.Null(Music);
		Assert.True(Shown("bgmOffObject_"));
		p.Do("click GameUIManager OnClickBGM");
		Assert.Equal("Game_Mission_Prev", Music);
		// SFX is turned off, and unpausing lets the car move within 0.1 s. The restart then shows
		// that sfx_ off was saved.
		p.Do("click GameUIManager OnClickSFX", "click GameUIManager OnClickPause false", "wait 0.1");
		Assert.NotEqual(at, Car.transform.position);
		p.Restart();
		p.Lobby();
		Assert.False(Data.sfx_);
	}

	[Fact]
	public void RestartStartsAgainWithTheSameCarAndTheLobbyButtonLeaves()
	{
		using var p = new Play();
		// A restart after the pickup counts as play 2. It puts the car back at the start with a
		// green check point within 150 units and police spawning off.
		p.Race().Pickup().Do("click GameUIManager OnClickRestart");
		Assert.Equal(2, GameDataManager.Instance.PlayCnt);
		Assert.Equal(new Vector3(187, 4, -70), Car.transform.position);
		Assert.Equal(Color.green, Point.GetComponent<MeshRenderer>().sharedMaterial.color);
		Assert.InRange((Point.transform.position - Car.transform.position).magnitude, 1, 150);
		Assert.False(EnemyManager.Instance.IsRespwan);
		p.Do("click GameUIManager OnClickLobbyBackBtn");
		p.Lobby();
	}

	[Fact]
	public void AnAdContinuesTheGameFromTheStart()
	{
		using var p = new Play();
		p.Race().Busted();
		// The list is taken before the ad, so the checks apply to the police of the busted game.
		List<Enemy> police = EnemyManager.Instance.GetEnemyList;
		p.Do("click GameUIManager OnClickAds");
		// Each of them has its first child hidden. The ad button is gone, the car is alive at the
		// start position, and the state is playing again 0.1 s later.
		Assert.All(police, e => Assert.False(e.transform.GetChild(0).gameObject.activeSelf));
		Assert.False(Shown("adsButton_"));
		Assert.False(Shown("bustedObj_"));
		Assert.False(Car.IsDead);
		Assert.Equal(new Vector3(187, 4, -70), Car.transform.position);
		p.Do("wait 0.1");
		Assert.Equal(Defines.GAME_STATE.PLAYING, GameManager.instance_.GetGameState);
	}

	[Fact]
	public void ReviewOpensTheStoreOrAsksLaterOrNever()
	{
		using var p = new Play();
		// Pressing and lifting review button 1 hides button group 1.
		p.Race().Do("click GameUIManager ReviewPopup", "click GameUIManager OnUpReviewBtn 1");
		Assert.True(Shown("reviewObj_"));
		Assert.False(Shown("reviewBtnGroup_1"));
		// Later (true) brings the group back, closes the popup and sets reviewLater_ while leaving
		// isReview_ unset. Never (false) sets isReview_.
		p.Do("click GameUIManager OnClickReviewBtn 1", "click GameUIManager ReviewNo true");
		Assert.True(Get("reviewBtnGroup_1").activeSelf);
		Assert.False(Shown("reviewObj_"));
		Assert.True(GameDataManager.Instance.reviewLater_);
		Assert.False(Data.isReview_);
		p.Do("click GameUIManager ReviewNo false");
		Assert.True(Data.isReview_);
		// isReview_ is cleared so the OK path can be seen to set it again while opening the store
		// page.
		Data.isReview_ = false;
		string log = Output(() => p.Do("click GameUIManager ReviewPopup", "click GameUIManager ReviewOK"));
		Assert.Contains("OpenURL market://details?id=", log);
		Assert.True(Data.isReview_);
	}

	[Fact]
	public void ProgressSurvivesARestartOfTheProgram()
	{
		using var p = new Play();
		p.Lobby();
		// 50000 gold pays 12800 for the HP grade and 2000 for PICKUP, so 35200 must survive the
		// restart.
		GameDataManager.Instance.MyGold = 50000;
		p.Do("click LoobyUIManager OnClickHPUpgrade", "click LoobyUIManager SelectCarRight", "wait 0.5", "click LoobyUIManager OnClickBuyCar false", "click LoobyUIManager OnClickPopupButCar");
		Data.bestMission_ = 3;
		Data.bgm_ = false;
		p.Do("click LoobyUIManager OnClickOption", "click LoobyUIManager OnClickPopupClose");
		p.Restart();
		p.Lobby();
		Assert.Equal(50000u - 12800 - 2000, GameDataManager.Instance.MyGold);
		Assert.Equal(1, Data.hpGradeList_[0]);
		Assert.Equal("PICKUP", Text("carName_"));
		Assert.True(Shown("playBtnObj_"));
		Assert.Equal(3, Data.bestMission_);
		Assert.False(Data.bgm_);
		// Each boot on the same save folder counts another open.
		Assert.Equal(2, Data.AppOpenCnt_);
		// A save file left empty by an interrupted write, or lost, starts afresh.
		string save = System.IO.Path.Combine(Application.persistentDataPath, "GangStarPlayerData.dat");
		System.IO.File.WriteAllBytes(save, new byte[0]);
		p.Restart();
		p.Lobby();
		Assert.Equal("0", Text("myGold_"));
		System.IO.File.Delete(save);
		p.Restart();
		p.Lobby();
		Assert.Equal(1, Data.AppOpenCnt_);
	}

	[Fact]
	public void LoadingOverlayAndTheAnimationEventHideTheirObjects()
	{
		using var p = new Play();
		// Within 8 s the loading overlay shows while the Logo scene is still up. It is gone once
		// the lobby is reached.
		Assert.True(p.Until(() => Shown("LoadingManager"), 8));
		Assert.Equal("Logo", Engine.Scene);
		p.Lobby();
		Assert.False(Shown("LoadingManager"));
		p.Race();
		// The first crash shows MinusHPEffect_, and its animation event hides it within 1.5 s.
		Assert.True(p.Until(() => Shown("MinusHPEffect_"), 10));
		Assert.True(p.Until(() => !Shown("MinusHPEffect_"), 1.5f));
	}
}
