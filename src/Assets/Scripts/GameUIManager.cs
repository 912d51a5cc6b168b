/*
 * Runs the in-game HUD and popups for one run. Each frame while the game is playing, Update points
 * the checkpoint arrow, fills the boost gauge, shows elapsed time, lowers the current mission
 * reward and shows HP. ResetUI and ContinueGame hide the popups and start the StartGame coroutine,
 * which fades directionBack_ out before telling GameManager to start. SetRewardText banks the
 * previous mission reward and starts a new one, which UpdateRewardText then lowers in steps.
 * BustedUI and OnClickBustedResult lead into ResultCountSetting, which adds the bonus, credits
 * coins, reports records and saves player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameUIManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other scripts reach.
	/// </summary>
	public static GameUIManager instance_ = null;

	// 게임 UI
	[SerializeField] Text						hpText_         = null;
	[SerializeField] Image					    hpImage_        = null;
	[SerializeField] Text						gameTimeText_   = null;   // 게임시간
	[SerializeField] GameObject				    turboObj_		= null;
	[SerializeField] Image						turboImage_		= null;
	[SerializeField] Transform					navigationTrans_ = null;
	[SerializeField] Image[]				    navigationImage_ = null;
	[SerializeField] Text						navigationDistance_ = null;
	// 보상 UI
	[SerializeField] Text						rewardText_y    = null;   // 지속적으로 보상되는 코인양
	/// <summary>
	/// Filled image whose fillAmount goes from 0.96 down to 0.28 as the decrease deadline
	/// approaches.
	/// </summary>
	[SerializeField] Image						rewardText_mask = null;	  // mask
	/// <summary>
	/// Shows the reward after each decrease step, replacing the mask view.
	/// </summary>
	[SerializeField] Text						rewardText_r    = null;   // 지속적으로 보상되는 코인양
	[SerializeField] Text						missionCnt_     = null;   // 미션 단계
	[SerializeField] Text						totalReward_    = null;   // 획득 코인 텍스트

	// 팝업 UI
	[SerializeField] GameObject					popupBackground_ = null;
	[SerializeField] GameObject					bustedObj_			= null;
	[SerializeField] GameObject					resultObj_			= null;
	[SerializeField] GameObject					pauseObj_			= null;
	[SerializeField] GameObject[]				resultNumObj_		= null;
	[SerializeField] GameObject					reviewObj_			= null;	// 평가창
	[SerializeField] GameObject[]				reviewBtnGroup_		= null;	// 평가창 버튼 누르면 정보적으로 표시
	[SerializeField] Text						resultMissionCnt_   = null;   // 결과씬 - 미션 단계
	[SerializeField] Text						resultTime_         = null;   // 결과씬 - 미션 시간
	[SerializeField] Text						scoreText_          = null;   // 결과씬 - 미션 획득 코인
	[SerializeField] Text						bonusText_          = null;   // 결과씬 - 미션 보너스
	[SerializeField] Text						totalRewardCoin_    = null;   // 결과씬 - 상금 = 획득 코인 + 보너스
	[SerializeField] Text						totalMyCoin_        = null;   // 결과씬 - 보유 코인
	[SerializeField] GameObject					adsButton_			= null;   // 광고시청후 계속하기 버튼
	[SerializeField] GameObject					bgmOnObject_        = null;   // BGM On
	[SerializeField] GameObject					bgmOffObject_       = null;   // BGM Off
	[SerializeField] GameObject					sfxOnObject_		= null;   // SFX On
	[SerializeField] GameObject					sfxOffObject_		= null;   // SFX Off
	[SerializeField] Image						directionBack_		= null;

    /// <summary>
    /// Packed best time as mmsscc digits, built in ResultCountSetting and appended to the mission
    /// count for the rank value.
    /// </summary>
    private string	playTimeString		= string.Empty;

	/// <summary>
	/// Time.time when the current mission reward began; both reward clocks measure from here.
	/// </summary>
	private float	startRewardTime_ 	= 0.0f;		// 보상 시간 측정
	private int		totalRewardGold_	= 0;		// 보상 총 코인수
	/// <summary>
	/// Current mission's reward, which drops in steps but never below 100; SetRewardText adds it to
	/// totalRewardGold_ when the next mission starts.
	/// </summary>
	private int		rewardGold_			= 0;		// 보상 단계별 코인수
	/// <summary>
	/// Decrease steps already applied to the current reward; it pushes each next step one
	/// deceaseDuration_ later.
	/// </summary>
	private int		tickCnt_			= 0;
	private float	pauseStartTime_		= 0.0f;
	/// <summary>
	/// Total paused time this run, taken off the play-time clock.
	/// </summary>
	private float	pauseAccumulateTime_ = 0.0f;
	/// <summary>
	/// Length of the latest pause only, taken off the reward clock; SetRewardText clears it for
	/// each new mission.
	/// </summary>
	private float	pauseCurrentTime_	= 0.0f;

	[HideInInspector] public bool clickButton_ = false;

	private float fGamePlayTime_ = 0.0f;
	/// <summary>
	/// Each flag keeps its time achievement from being sent again; ResetUI does not clear them.
	/// </summary>
	private bool minute1_ = false;
	private bool minute2_ = false;
	private bool minute3_ = false;

	public bool		isPause { get { return pauseObj_.activeSelf; } }
	public bool		IsBustUIActive { get { return bustedObj_.activeSelf; } }
	public bool		IsResultUIActive { get { return resultObj_.activeSelf; } }

    void Awake()
	{
		instance_ = this;
	}

	/// <summary>
	/// Returns all counters and HUD parts to their start state for a new run. The fade image alpha
	/// is reset to 1 so that StartGame fades it out again, and timeScale goes back to 1 in case a
	/// pause left it at 0.
	/// </summary>
	public void ResetUI()
	{
		totalRewardGold_ = 0;
		tickCnt_ = 0;
		startRewardTime_ = 0.0f;
		pauseCurrentTime_ = 0.0f;
		pauseAccumulateTime_ = 0.0f;
		fGamePlayTime_ = 0.0f;
		turboImage_.fillAmount = 0.0f;
		gameTimeText_.gameObject.SetActive(false);
		gameTimeText_.text = string.Format("00:00:00");
		totalReward_.text = "0";

		turboObj_.SetActive(true);
		popupBackground_.SetActive(false);
		bustedObj_.SetActive(false);
		resultObj_.SetActive(false);
		pauseObj_.SetActive(false);
		reviewObj_.SetActive(false);
		navigationTrans_.gameObject.SetActive(false);

		Color bgColor = directionBack_.color;
		bgColor.a = 1.0f;
		directionBack_.color = bgColor;

		if(Time.timeScale < 1.0f)
			Time.timeScale = 1.0f;

		StartCoroutine("StartGame");
	}

	/// <summary>
	/// Hides the popups and starts StartGame again but keeps counters and time. Because
	/// directionBack_ alpha is not restored here, an image that has already faded below 0 skips the
	/// fade loop, and GameStart runs on the first frame.
	/// </summary>
	public void ContinueGame()
	{
		popupBackground_.SetActive(false);
		bustedObj_.SetActive(false);
		resultObj_.SetActive(false);
		pauseObj_.SetActive(false);

		StartCoroutine("StartGame");
	}

	/// <summary>
	/// Lowers alpha by 0.025 per frame until it drops below 0, about 40 frames from full, then
	/// starts the game and, if BGM is on, the mission music.
	/// </summary>
	IEnumerator StartGame()
	{
		Color bgColor = directionBack_.color;
		while(bgColor.a >= 0.0f)
		{
			bgColor.a -= 0.025f;
			directionBack_.color = bgColor;
			yield return null;
		}

		GameManager.instance_.GameStart();

		if(GameDataManager.Instance.GetPlayerData.bgm_ == true)
			SoundManager.s_Inst.PlayBGM("Sounds/" + Defines.STATIC_DATA.SOUND_GAME_MISSION_PREV, true);

		yield return null;
	}

	void Update()
	{
		// Nothing below runs unless a character exists and the state is PLAYING.
		if(GameManager.instance_.GetCharacter == null || GameManager.instance_.GetGameState != Defines.GAME_STATE.PLAYING) return;

		// 미니맵 활성화 여부 확인
		// 방향, 거리 계산
		if(MapManager.instance_.IsCheckPointActive)
		{
			if(!navigationTrans_.gameObject.activeSelf) navigationTrans_.gameObject.SetActive(true);
			Vector3 startPos = GameManager.instance_.CharacterPosition.localPosition;
			Vector3 targetPos = MapManager.instance_.CheckPointPosition - startPos;
			// Heading on the ground plane, measured from +z toward +x: a target straight along +x
			// gives Atan2(1, 0) = 90°, so the arrow turns by -90° around the screen's z axis.
			float angle = Mathf.Atan2(targetPos.x, targetPos.z) * Mathf.Rad2Deg;
			Quaternion q = Quaternion.Euler(0.0f, 0.0f, -angle);

			for(int cnt=0; cnt<navigationImage_.Length; ++cnt)
			{
				// q is the first Lerp argument, so with a small deltaTime the result stays close
				// to q.
				navigationImage_[cnt].transform.rotation = Quaternion.Lerp(q, navigationImage_[cnt].transform.rotation, Time.deltaTime);
			}

			navigationDistance_.text = string.Format("{0:0}m", targetPos.magnitude);
			// Projects a point 6.5 world units from the character toward the checkpoint onto the
			// screen, so the marker sits at the edge of the character toward the goal and eases
			// toward it each frame.
			Vector3 newTargetPos = Camera.main.WorldToScreenPoint(startPos + targetPos.normalized * 6.5f);
			navigationTrans_.position = Vector3.Lerp(navigationTrans_.position, newTargetPos, Time.deltaTime);
		}
		else if(navigationTrans_.gameObject.activeSelf) navigationTrans_.gameObject.SetActive(false);

		// While paused, the gauge, clock and reward decrease all stay frozen.
		if(!pauseObj_.activeSelf)
		{
			// 캐릭터 부스터 게이지 채우기
			if(turboImage_.fillAmount <= 1.0f) turboImage_.fillAmount += 0.002f;
			// 게임 플레이 시간
			if(GameManager.instance_.GamePlayTime != 0.0f && !GameManager.instance_.GetCharacter.IsDead)
			{
				if(!gameTimeText_.gameObject.activeSelf) gameTimeText_.gameObject.SetActive(true);

				// Elapsed time is measured from GameManager's start time, minus all pause time so
				// far.
				fGamePlayTime_ = Time.time - GameManager.instance_.GamePlayTime - pauseAccumulateTime_;

				// The fraction is read from the text of the float. For example 75.3 gives "75" and
				// "3"; one digit is multiplied by 10 to give 30 hundredths, and the display is
				// 01:15:30. A whole-number value has no '.', so the text is not updated that
				// frame.
				string[] timeArr = fGamePlayTime_.ToString(CultureInfo.InvariantCulture).Split(new char[1]{'.'});
				if(timeArr.Length > 1) //0이 아니라면
				{
					int millsecond = 0;
					if(timeArr[1].Length > 1)
					{
						millsecond = int.Parse(timeArr[1].Substring(0, 2));
					}
					else millsecond = int.Parse(timeArr[1]) * 10;

					int minute = (int)fGamePlayTime_ / 60;
					gameTimeText_.text = string.Format("{0:00}:{1:00}:{2:00}", minute, (int)fGamePlayTime_ % 60, millsecond);

					// Minute ranges 1–4, 5–9 and 10+ each unlock one achievement at full progress.
					if(minute >= 1 && minute < 5 && !minute1_)
					{
						TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Fugitive_1, 100);
						minute1_ = true;
					}

					if(minute >= 5 && minute < 10 && !minute2_)
					{
						TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Fugitive_2, 100);
						minute2_ = true;
					}

					if(minute >= 10 && !minute3_)
					{
						minute3_ = true;
						TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Fugitive_3, 100);
					}
				}
			}

			// 보상 코인
			if(rewardText_mask.gameObject.activeSelf || rewardText_r.gameObject.activeSelf)
			{
				int checkPointCnt = MapManager.instance_.CurrentCheckPointCnt;
				Defines.CheckPointData data = GameDataManager.Instance.GetCheckPointData(checkPointCnt);

				// Reward clock for the current mission, less the time of the latest pause.
				float changeTime = Time.time - startRewardTime_ - pauseCurrentTime_;
				if(changeTime < data.deceaseTime_)
				{
					// 미션 완료에 대한 총 보상 코인 감소 시간 달성률(100%, 0%) -> 마스크로 하나의 이미지로 만들어서 Fill Amount 조절(96%, 28%)
					float ratio = (changeTime / data.deceaseTime_) * 0.68f;
					rewardText_mask.fillAmount = 0.96f - ratio;
				}

				// Once the deadline passes, the reward steps down until it reaches 100.
				if(changeTime > data.deceaseTime_ && rewardGold_ > 100)
				{
					if(rewardText_y.gameObject.activeSelf)
						rewardText_y.gameObject.SetActive(false);
					// Step deadlines fall at deceaseTime_, then every deceaseDuration_ after it.
					// With 10 and 2, steps fall at 10 s, 12 s, 14 s and so on.
					UpdateRewardText(data.deceaseTime_ + tickCnt_*data.deceaseDuration_, data.deceaseReward_);
				}
			}
		}

		// HP 갱신
		hpText_.text = string.Format("{0}/{1}", GameManager.instance_.CharacterHP, GameManager.instance_.CharacterMaxHP);
		// Fraction of remaining HP fills the bar.
		hpImage_.fillAmount = (GameManager.instance_.CharacterHP / GameManager.instance_.CharacterMaxHP);
	}

	/// <summary>
	/// Called at each mission change. It first adds the ending mission's remaining rewardGold_ to
	/// the total, then loads _reward as the new mission's value. A value of 0 hides both reward
	/// texts and leaves the reward clock as it was.
	/// </summary>
	public void SetRewardText(int _reward = 0)
	{
		totalRewardGold_ += rewardGold_;
		totalReward_.text = string.Format("{0}", totalRewardGold_);
		missionCnt_.text = string.Format("{0}", MapManager.instance_.CurrentCheckPointCnt);

		rewardGold_ = _reward;
		if(rewardGold_ == 0)
		{
			rewardText_mask.gameObject.SetActive(false);
			rewardText_r.gameObject.SetActive(false);
			return;
		}

		if(!rewardText_mask.gameObject.activeSelf)
		{
			rewardText_mask.gameObject.SetActive(true);
			rewardText_y.gameObject.SetActive(true);
		}
		
		rewardText_mask.fillAmount = 0.96f;
		// Sized from rewardText_y's previous width, before its new text is measured below.
		rewardText_mask.rectTransform.sizeDelta = new Vector2(rewardText_y.rectTransform.sizeDelta.x + 100.0f, 80.0f);
		// The "0,000" pattern adds group separators, e.g. 1500 shows as "1,500".
		if(rewardGold_ >= 1000)
			rewardText_y.text = string.Format("{0:0,000}", rewardGold_);
		else rewardText_y.text = rewardGold_.ToString();

		rewardText_r.text = rewardText_y.text;
		rewardText_r.rectTransform.sizeDelta = new Vector2(rewardText_r.preferredWidth + 54.0f, 80.0f);
		rewardText_y.rectTransform.sizeDelta = new Vector2(rewardText_y.preferredWidth + 54.0f, 80.0f);

		// Pulses the text to 1.2 and back over 0.2 s each, then shows the red copy.
		rewardText_y.transform.DOScale(1.2f, 0.2f).OnComplete(()=> {
			rewardText_y.transform.DOScale(1.0f, 0.2f).OnComplete(()=> {
				rewardText_r.gameObject.SetActive(true);
			});
		});

		// Restarts the reward clock and step count for the new mission.
		startRewardTime_ = Time.time;
		pauseCurrentTime_ = 0.0f;
		tickCnt_ = 0;
	}

	// 보상 코인
	private void UpdateRewardText(float _fTime, int _reward)
	{
		// Waits until the step deadline passes. This clock does not take off pause time, unlike
		// changeTime in Update.
		if((Time.time - startRewardTime_) < _fTime) return;

		rewardGold_ -= _reward;

		tickCnt_++;
		// Clamps at 100, which also stops Update from calling here again for this mission.
		if(rewardGold_ <= 100)
		{
			rewardGold_ = 100;
		}

		// The first step swaps the masked view for the red text.
		if(!rewardText_r.gameObject.activeSelf)
		{
			rewardText_r.gameObject.SetActive(true);
			rewardText_mask.gameObject.SetActive(false);
		}

		if(rewardGold_ >= 1000)
			rewardText_r.text = string.Format("{0:0,000}", rewardGold_);
		else rewardText_r.text = rewardGold_.ToString();

		rewardText_r.rectTransform.sizeDelta = new Vector2(rewardText_r.preferredWidth + 54.0f, 80.0f);
		rewardText_y.rectTransform.sizeDelta = new Vector2(rewardText_y.preferredWidth + 54.0f, 80.0f);
		rewardText_r.transform.DOScale(1.2f, 0.2f).OnComplete(()=> {	rewardText_r.transform.DOScale(1, 0.2f);	});
	}

	// 부스터 버튼 클릭
	public void CharacterBoost()
	{
		// Boost fires only from a full gauge and empties it.
		if(turboImage_.fillAmount == 1.0f)  // 캐릭터 부스터 게이지 만땅이면
		{
			turboImage_.fillAmount = 0.0f;
			GameManager.instance_.GetCharacter.BoostStart();
		}
	}

	/// <summary>
	/// Stops music and swaps the HUD for the busted popup; the result screen follows from
	/// OnClickBustedResult.
	/// </summary>
	public void BustedUI()
	{
		SoundManager.s_Inst.StopBGM();

		navigationTrans_.gameObject.SetActive(false);
		popupBackground_.SetActive(true);
		turboObj_.SetActive(false);
		bustedObj_.SetActive(true);
	}

#region Click Button
#region Result PopUp

	// 결과 버튼 클릭
	public void OnClickBustedResult()
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		if(!popupBackground_.activeSelf)	popupBackground_.SetActive(true);

		// The first result of the first app launch is logged as a separate event from later
		// results.
		if(GameDataManager.Instance.GetPlayerData.AppOpenCnt_ == 1)
		{
			if(GameDataManager.Instance.PlayCnt == 1)
			{
				TORREREN_AppHelper.Instance.FB_LogEvent("First_Result");
			}
			else
			{
				TORREREN_AppHelper.Instance.FB_LogEvent("Game_Result");
			}
		}
		else
		{
			TORREREN_AppHelper.Instance.FB_LogEvent("Game_Result");
		}

		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Vector3.zero, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		StartCoroutine(ResultCountSetting());
	}

	/// <summary>
	/// Builds the result screen from the HUD's text values, so totalReward_ and missionCnt_ must
	/// hold plain integers for int.Parse.
	/// </summary>
	IEnumerator ResultCountSetting()
	{
		resultNumObj_[0].SetActive(true);
		resultNumObj_[1].SetActive(false);
		// 미션단계
		resultMissionCnt_.text = missionCnt_.text;
		// 미션 시간
		resultTime_.text = gameTimeText_.text;

		// 코인
		scoreText_.text = totalReward_.text;
		int score = int.Parse(scoreText_.text);
		int missionCnt = int.Parse(resultMissionCnt_.text);
		int bonusCnt = 0;
		// Bonus is 500 for the first mission and 250 for each one after; 3 missions give 500 + 250
		// + 250 = 1000.
		for(int i=0;i<missionCnt;++i)
		{
			if(i == 0) bonusCnt += 500;
			else bonusCnt += 250;
		}

		//보너스
		if(bonusCnt > 1000) bonusText_.text = string.Format("{0:0,000}", bonusCnt);
		else bonusText_.text = string.Format("{0:0}", bonusCnt);
		
		// 보상
		if((score + bonusCnt) > 1000) totalRewardCoin_.text = string.Format("{0:0,000}", (score + bonusCnt));
		else totalRewardCoin_.text = string.Format("{0:0}", (score + bonusCnt));

		// 보유 코인
		GameDataManager.Instance.MyGold += (uint)(score + bonusCnt);
		// Coins are added to the saved total before it is shown, and SavePlayerData below stores
		// it.
		if(GameDataManager.Instance.MyGold > 1000) totalMyCoin_.text = string.Format("{0:0,000}", GameDataManager.Instance.MyGold);
		else totalMyCoin_.text = string.Format("{0:0}", GameDataManager.Instance.MyGold);

		// 코인 1000 이상이면 Achievement_Progamer_1 업적
		// 코인 한방에 1만 이상 모으면 Achievement_Progamer_2 업적
		// 코인 한방에 10만 이상 모으면 Achievement_Progamer_3 업적
		// 코인 한방에 100만 이상 모으면 Achievement_Progamer_4 업적
		if((score + bonusCnt) >= 1000) TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Progamer_1, 100);
		if((score + bonusCnt) >= 10000) TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Progamer_2, 100);
		if((score + bonusCnt) >= 100000) TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Progamer_3, 100);
		if((score + bonusCnt) >= 1000000) TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Progamer_4, 100);

		// 베스트 미션 단계
		if(GameDataManager.Instance.GetPlayerData.bestMission_ < missionCnt)
		{
			GameDataManager.Instance.GetPlayerData.bestMission_ = missionCnt;
			TORREREN_AppHelper.Instance.GPGS_AGC_SendLeaderboardScore(missionCnt, Achievement.ACHI_ID.Leaderboard_Mission);
			// Inside this branch the stored best time is always set to this run's time; the
			// driving-time leaderboard score is sent only when bestPlayTime is true.
			bool bestPlayTime = GameDataManager.Instance.GetPlayerData.bestPlayTime_ < fGamePlayTime_;
			{
				GameDataManager.Instance.GetPlayerData.bestPlayTime_ = fGamePlayTime_;
				// 베스트 플레이 시간
				string[] timeArr = fGamePlayTime_.ToString(CultureInfo.InvariantCulture).Split(new char[1]{'.'});
				int millsecond = 0;
				if(timeArr.Length > 1) //0이 아니라면
				{
					if(timeArr[1].Length > 1)
					{
						millsecond = int.Parse(timeArr[1].Substring(0, 2));
					}
					else millsecond = int.Parse(timeArr[1]) * 10;
				}
				int minute = (int)fGamePlayTime_ / 60;
				int second = (int)fGamePlayTime_ % 60;
				int test2 = millsecond;
				// Score in hundredths of a second: 1:15.30 gives 1*6000 + 15*100 + 30 = 7530.
				long test3 = minute * 6000 + (second * 100 + test2);
				if(bestPlayTime) TORREREN_AppHelper.Instance.GPGS_AGC_SendLeaderboardScore(test3, Achievement.ACHI_ID.Leaderboard_Driving_Time);
				playTimeString = string.Format("{0:00}{1:00}{2:00}", minute, second, millsecond);
			}
			
			if(missionCnt > 999) missionCnt = 999;
			// Mission count, capped at 999, followed by the mmsscc digits; 3 missions at 01:15:30
			// give "3011530", parsed as 3011530.
			string mmss = string.Format("{0}{1}", missionCnt, playTimeString);
			TORREREN_AppHelper.Instance.Rank_BestUpdate(int.Parse(mmss));
		}

		bustedObj_.SetActive(false);
		resultObj_.SetActive(true);
		GameDataManager.Instance.SavePlayerData();
		// After 0.9 s the second result-number object replaces the first.
		yield return new WaitForSeconds(0.9f);

		resultNumObj_[0].SetActive(false);
		resultNumObj_[1].SetActive(true);
	}
#endregion

	// 일시정지 버튼 클릭
	public void OnClickPause(bool _active)
	{
		// Pausing records the start time and stops scaled time. Resuming adds the pause length to
		// the total and stores it as the latest pause for the reward clock.
		if(_active == true)
		{
			if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
				SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

			UpdatePopupSetting();
			popupBackground_.SetActive(true);
			pauseObj_.SetActive(true);
			pauseStartTime_ = Time.time;
			Time.timeScale = 0.0f;
		}
		else
		{
			popupBackground_.SetActive(false);
			pauseObj_.SetActive(false);
			pauseAccumulateTime_ += (Time.time - pauseStartTime_);
			pauseCurrentTime_ = (Time.time - pauseStartTime_);
			GameDataManager.Instance.SavePlayerData();
			Time.timeScale = 1.0f;
		}
	}

	/// <summary>
	/// Sets clickButton_ while a button is held and shows its pressed image; an object named
	/// "Turbo" is left unchanged.
	/// </summary>
	public void OnBtnDown(GameObject _clickObj)
	{
		clickButton_ = true;
		if(_clickObj != null && !_clickObj.name.Equals("Turbo"))
			_clickObj.SetActive(true);
	}

	public void OnBtnUp(GameObject _clickObj)
	{
		clickButton_ = false;
		if(_clickObj != null && !_clickObj.name.Equals("Turbo"))
			_clickObj.SetActive(false);
	}
#endregion


#region Button Event
	// 재시작 버튼 클릭
	public void OnClickRestart() //버튼 게임 재시작 버튼 클릭 이벤트
    {
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		GameDataManager.Instance.PlayCnt += 1;

		// Shows the watch-ad continue button again for the new run.
		adsButton_.SetActive(true);
		GameManager.instance_.ResetGame();
	}

	// 로비 홈 클릭
	public void OnClickLobbyBackBtn() //버튼 로비 생성한 씬으로 이동 이벤트
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		SceneManager.LoadSceneAsync("LobbyHome");
	}

	void OnApplicationQuit()
	{
		TORREREN_AppHelper.Instance.FB_LogEvent("App_Close");
	}
#endregion

#region Popup
	/// <summary>
	/// Sets the on and off images in the pause popup to match the saved sound settings.
	/// </summary>
	public void UpdatePopupSetting()
	{
		Defines.PlayerData data = GameDataManager.Instance.GetPlayerData;
		bgmOnObject_.SetActive(data.bgm_);
		bgmOffObject_.SetActive(!data.bgm_);
		sfxOnObject_.SetActive(data.sfx_);
		sfxOffObject_.SetActive(!data.sfx_);
	}

	// BGM On/Off 버튼 클릭
	public void OnClickBGM()
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
		
		bool onOff = !GameDataManager.Instance.GetPlayerData.bgm_;
		bgmOnObject_.SetActive(onOff);
		bgmOffObject_.SetActive(!onOff);

		GameDataManager.Instance.GetPlayerData.bgm_ = onOff;

		// Turning BGM back on picks the track that matches whether enemies have respawned; turning
		// it off stops all sound.
		if(GameDataManager.Instance.GetPlayerData.bgm_ == true)
		{
			if(!EnemyManager.Instance.IsRespwan)
				SoundManager.s_Inst.PlayBGM("Sounds/" + Defines.STATIC_DATA.SOUND_GAME_MISSION_PREV, true);
			else SoundManager.s_Inst.PlayBGM("Sounds/" + Defines.STATIC_DATA.SOUND_ESCAPER, true);
		}
		else
			SoundManager.s_Inst.AllStopSound();
	}


	// 평가창 팝업
	public void ReviewPopup()	{ reviewObj_.SetActive(true);	}

	// 평가창 버튼 누를 때
	public void OnClickReviewBtn(int _idx) { reviewBtnGroup_[_idx].SetActive(true); }
	public void OnUpReviewBtn(int _idx) { reviewBtnGroup_[_idx].SetActive(false); }

	// 평가하기 버튼
	public void ReviewOK()
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		reviewObj_.SetActive(false);
		// On iPhone nothing is opened, but the review is still marked done.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else
			Application.OpenURL("market://details?id=com.obberex.gangstar.chase.drive.escape");

		GameDataManager.Instance.GetPlayerData.isReview_ = true;
		GameDataManager.Instance.SavePlayerData();
	}

	// 다시 확인하지 않기
	public void ReviewNo(bool _later)
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		reviewObj_.SetActive(false);
		// "Later" sets only a GameDataManager field and saves nothing; refusing sets isReview_ and
		// saves it.
		if(_later)
			GameDataManager.Instance.reviewLater_ = true;
		else
		{
			GameDataManager.Instance.GetPlayerData.isReview_ = true;
			GameDataManager.Instance.SavePlayerData();
		}
	}

	// SFX On/Off 버튼 클릭
	public void OnClickSFX()
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_ == true)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		bool onOff = !GameDataManager.Instance.GetPlayerData.sfx_;
		sfxOnObject_.SetActive(onOff);
		sfxOffObject_.SetActive(!onOff);
		GameDataManager.Instance.GetPlayerData.sfx_ = onOff;
	}

#endregion


	public void OnClickAds()
	{
		if(GameDataManager.Instance.GetPlayerData.sfx_)
			SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);

		// Nothing past the click sound happens when ads are switched off in player data.
		if(!GameDataManager.Instance.GetPlayerData.adsOn_Off_) return;

		LoadingManager.instance_.Loading();
		#region CSharp
		if (TORREREN_AppHelper.Instance.isVideoAdsAble)
        {
            // On a successful view, the callback continues the run through AdsResetGame and hides
            // the button, so an ad continue is offered once per run until OnClickRestart shows it
            // again.
            TORREREN_AppHelper.Instance.ShowRewardedAds((_result)=> {	// 기다리지 않고 바로 끝

				if(_result)
				{
					TORREREN_AppHelper.Instance.FB_LogEvent("Result_Ads_Complete");
					GameManager.instance_.AdsResetGame();
					adsButton_.SetActive(false);
				}
			});
        }
		#endregion
		LoadingManager.instance_.LoadEnd();
	}
}
