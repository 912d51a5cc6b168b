/*
 * Checks one rule at a time that the jobs rest on. Each fact boots a fresh Play and reaches the
 * lobby or a race. It then sets save data, UI text or a paid product directly, or calls a manager,
 * and compares what the game shows or stores. Covered here are upgrade prices and the grade cap,
 * the result bonus, reward decay, the weapon table and the shotgun's spread, and check point rows.
 * Ranking score decoding, the how-to-play popup, billing and far police are covered as well.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void UpgradeCostGrowsWithTheGradeStopsAtFourAndNeedsTheCar()
	{
		using var p = new Play();
		p.Lobby();
		GameDataManager.Instance.MyGold = 200000;
		// From grade 0 the speed prices are 12800, 25600, 51200 and 76800. The fifth click at
		// grade 4 charges nothing, leaving 200000 - 166400 = 33600 and hiding the price.
		for (int i = 0; i < 5; i++) p.Do("click LoobyUIManager OnClickSpeedUpUpgrade");
		Assert.Equal(4, Data.speedGradeList_[0]);
		Assert.Equal(200000u - 12800 - 25600 - 51200 - 76800, GameDataManager.Instance.MyGold);
		Assert.False(Shown("speedUpgradeGoldObj_"));
		// Car 1 is not owned, so its HP upgrade makes no grade entry and takes no gold.
		p.Do("click LoobyUIManager SelectCarRight", "wait 0.5", "click LoobyUIManager OnClickHPUpgrade");
		Assert.False(Data.hpGradeList_.ContainsKey(1));
		Assert.Equal(33600u, GameDataManager.Instance.MyGold);
	}

	[Fact]
	public void ResultBonusIs500ForTheFirstMissionAnd250ForEachAfter()
	{
		using var p = new Play();
		p.Race();
		// The result reads the mission count and reward from these texts. 3 missions give a bonus
		// of 500 + 2 * 250 = 1000, and 700 + 1000 = 1700 is paid into a fresh save's 0 gold.
		Get("missionCnt_").GetComponent<UnityEngine.UI.Text>().text = "3";
		Get("totalReward_").GetComponent<UnityEngine.UI.Text>().text = "700";
		p.Do("click GameUIManager OnClickBustedResult");
		Assert.Equal("1000", Text("bonusText_"));
		Assert.Equal("1,700", Text("totalRewardCoin_"));
		Assert.Equal("1,700", Text("totalMyCoin_"));
		Assert.Equal(3, Data.bestMission_);
	}

	[Fact]
	public void RewardFallsByTheDataAfterItsTimeButNeverUnder100()
	{
		using var p = new Play();
		// Reversing keeps the check point out of reach. The reward set to 170 then holds until 4.9
		// s, shows 150 at 5.5 s and sits at the floor of 100 by 9.5 s.
		p.Race().Do("touch 600 360 600 360", "click GameUIManager SetRewardText 170", "wait 4.9");
		Assert.Equal("170", Text("rewardText_r"));
		p.Do("wait 0.6");
		Assert.Equal("150", Text("rewardText_r"));
		p.Do("wait 4");
		Assert.Equal("100", Text("rewardText_r"));
		// The counter still at 0 shows that no mission was completed along the way.
		Assert.Equal(0, MapManager.instance_.CurrentCheckPointCnt);
	}

	[Fact]
	public void WeaponFollowsTheGunTypeAndTheShotgunSpreadsSixBullets()
	{
		using var p = new Play();
		p.Race();
		string[] names = { "PISTOL", "HEAVY PISTOL", "MINIGUN", "SHOTGUN", "GRENADES", "SUBMACHINEGUN" };
		// GUN_TYPE values 1 to 6 name the weapons in this order.
		for (int i = 0; i < names.Length; i++) Assert.Equal(names[i], GameDataManager.Instance.GetWeaponData((Defines.GUN_TYPE)(i + 1)).weaponName_);
		Transform target = Get("Point200").transform;
		BulletManager.Instance.BulletFire(Car.transform, target, GameDataManager.Instance.GetWeaponData(Defines.GUN_TYPE.SHOTGUN), Defines.GUN_TYPE.SHOTGUN);
		Vector3 to = target.position - Car.transform.position;
		float aim = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
		// Each bullet's yaw minus the aim, wrapped by Mathf.Repeat into -180 to 180, then sorted
		// and rounded, gives six bullets 6 degrees apart, symmetric about the aim.
		float[] spread = Engine.Objects.Where(o => o.name == "FX_Bullet(Clone)" && o.activeSelf)
			.Select(o => Mathf.Repeat(o.transform.localEulerAngles.y - aim + 180, 360) - 180).OrderBy(a => a).ToArray();
		Assert.Equal(new float[] { -15, -9, -3, 3, 9, 15 }, spread.Select(a => (float)System.Math.Round(a)).ToArray());
	}

	[Fact]
	public void MissionsPastTheLastCheckpointRowKeepItsValues()
	{
		using var p = new Play();
		p.Lobby();
		// Missions past row 3 reuse that same row object, so mission 10 allows 5 police.
		Assert.Same(GameDataManager.Instance.GetCheckPointData(3), GameDataManager.Instance.GetCheckPointData(10));
		Assert.Equal(5, GameDataManager.Instance.GetCheckPointData(10).enemyMaxCnt_);
	}

	[Fact]
	public void RankingReadsEachLengthOfScoreAsItsTime()
	{
		using var p = new Play();
		p.Lobby();
		// A score's last six digits are mm ss cc, and any digits above them are the mission count.
		// For example, 2001530 gives mission 2 at 00:15:30, and 45 gives 00:00:45.
		foreach (var (nickname, score) in new[] { ("a", 2001530), ("b", 123456), ("c", 12345), ("d", 1234), ("e", 123), ("f", 45) })
		{
			TORREREN_AppHelper.Instance.TORREREN_Nickname = nickname;
			TORREREN_AppHelper.Instance.Rank_BestUpdate(score);
		}
		p.Do("click LoobyUIManager OnClickRanking");
		string[] rows = Engine.Objects.Where(o => o.name == "rankItemResource_(Clone)")
			.Select(o => string.Join(" ", new[] { "rankText_", "nicknameText_", "missionCntText_", "timeText_" }.Select(t => o.transform.Find(t).GetComponent<UnityEngine.UI.Text>().text))).ToArray();
		// Each row joins rank, nickname, mission and time with spaces. The first three rows leave
		// the rank empty, hence the leading space.
		Assert.Equal(new[] { " a 2 00:15:30", " b 0 12:34:56", " c 0 01:23:45", "4 d 0 00:12:34", "5 e 0 00:01:23", "6 f 0 00:00:45" }, rows);
	}

	[Fact]
	public void HowToPlayClosedWithThePopupStaysClosedAndStartsNoRace()
	{
		using var p = new Play();
		// Escape closes the popup that holds how to play, and the options then reopen the popup
		// without it. Its close button there starts no race within 2 s.
		p.Lobby().Do("click LoobyUIManager OnCilckRaceStart", "key Escape", "click LoobyUIManager OnClickOption");
		Assert.True(Shown("popupUIObject_"));
		Assert.False(Shown("howToPlayObj_"));
		p.Do("click popupUIObject_ OnClickHowToPlayClose", "wait 2");
		Assert.Equal("LobbyHome", Engine.Scene);
	}

	[Fact]
	public void UnpaidBillingGrantsNothing()
	{
		using var p = new Play();
		// No paid product is set, so buying, no-ads and restore grant nothing.
		p.Lobby().Do("click LoobyUIManager SelectCarRight", "wait 0.5", "click LoobyUIManager OnClickBuyCar true", "click LoobyUIManager NoAdsIAP", "click LoobyUIManager IOS_Restore_NonConsumable");
		Assert.False(GameDataManager.Instance.CurrentGetCar());
		Assert.True(Shown("buyBtnObj_"));
		Assert.False(Data.buyNoAds_);
	}

	[Fact]
	public void AnUnfinishedPurchaseIsGrantedAtStartUp()
	{
		using var p = new Play();
		// A paid product already waiting before the lobby loads is granted at start-up: car 2 gets
		// a grade entry, and the product is cleared.
		TORREREN_AppHelper.Instance.paidProduct_ = Paid("gangstarvscops.unlockcar2.aos");
		p.Lobby();
		Assert.True(Data.hpGradeList_.ContainsKey(2));
		Assert.Null(TORREREN_AppHelper.Instance.paidProduct_);
	}

	[Fact]
	public void PoliceFarBehindExplodeAndVanish()
	{
		using var p = new Play();
		p.Race().Pickup();
		Assert.True(p.Until(() => Police > 0, 1));
		Enemy police = EnemyManager.Instance.GetEnemyList[0];
		// A police car moved 100 units along world -z explodes within 0.1 s and goes inactive
		// within 1.1 s.
		police.transform.position += new Vector3(0, 0, -100);
		p.Do("wait 0.1");
		Assert.True(police.transform.Find("ExplosionSmall").gameObject.activeSelf);
		Assert.True(p.Until(() => !police.gameObject.activeSelf, 1.1f));
	}
}
