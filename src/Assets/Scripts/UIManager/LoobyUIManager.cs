/*
 * Runs the lobby screen of a car game. On start it loads game data and, on the very first play,
 * fetches remote app settings. It spawns one hidden model per car and shows the saved selection.
 * The left and right buttons change selectCar_ and start UpdateCarData, which slides the old and
 * new models across, puts the chosen one under carNode_, and refreshes the labels, the buy/play
 * buttons and the stat bars through UpgradeCarValue. The shared selecting_ flag blocks input while
 * a slide or the start fade runs, and it also stops Update from spinning the car. Purchases and
 * upgrades change gold and grade lists on GameDataManager, save them, and then redraw through
 * MyGoldUpdate and UpgradeCarValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using GOSHelper;
/// <summary>
/// Scene component. Every inspector reference below is dereferenced without null checks, so all of
/// them must be assigned in the scene.
/// </summary>
public class LoobyUIManager : MonoBehaviour
{
#region SerializeField

    [SerializeField] private Text myGold_ = null;
    [SerializeField] private Text carName_ = null;
    [SerializeField] private Text gunType_ = null;
    [SerializeField] private GameObject playBtnObj_ = null;
    [SerializeField] private GameObject buyBtnObj_ = null;
    [SerializeField] private Image upgradeHPImg_ = null;
    [SerializeField] private Image upgradeSPImg_ = null;
    [SerializeField] private Button upgradeHPBtn_ = null;
    [SerializeField] private Button upgradeSPBtn_ = null;

    //캐릭터 체력/속도
    [SerializeField] private Image hpImage_ = null;
    [SerializeField] private Image speedImage_ = null;

    //캐릭터 업그레이드에 추가되는 체력/속도
    [SerializeField] private Image hpUpgradeImage_ = null;
    [SerializeField] private Image speedUpgradeImage_ = null;

    //UI에서 바가 가장 많이 찬 체력/속도의 기준 위치
    [SerializeField] private RectTransform hpMaxBarTrans_ = null;
    [SerializeField] private RectTransform speedMaxbarTrans_ = null;

    //캐릭터 배치 점
    [SerializeField] private Transform carNode_ = null;
    [SerializeField] private Transform spareCarNode_ = null;

    //팝업 UI
    [SerializeField] private LobbyPopupUI popupUIObject_ = null;
    [SerializeField] private GameObject optionObj_ = null;
    [SerializeField] private RankingPopup rankObject_ = null;
    [SerializeField] private GameObject buyObject_ = null;
    [SerializeField] private GameObject backPopupObj_ = null;
    [SerializeField] private Text buyGoldValue_ = null;
    [SerializeField] private Text buyCashValue_ = null;
    [SerializeField] private Image fadeInBG_ = null;
    [SerializeField] private Text buyCarName_ = null;
    [SerializeField] private Text buyCarGold_ = null;

    //UI 값 입힘 범위
    [SerializeField] private GameObject speedUpgradeGoldObj_ = null;
    [SerializeField] private Text speedUpgradeGold_ = null;
    [SerializeField] private GameObject hpUpgradeGoldObj_ = null;
    [SerializeField] private Text hpUpgradeGold_ = null;

    //차량 업그레이드
    [SerializeField] private GameObject UpgradeEffect_ = null;

#endregion

#region Value

    /// <summary>
    /// Spawned car models, keyed by data id_ minus one. selectCar_ is used both as this key and as
    /// the index passed to GetCarData, so car ids must run from 1 to the car count in list order
    /// for the two to match.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, GameObject> carObjectList_ = new Dictionary<int, GameObject>();
    /// <summary>
    /// -1 means there is no previous car, which makes UpdateCarData skip the slide the first time a
    /// car is shown.
    /// </summary>
    private int prevSelectCar_ = -1;
    private int selectCar_ = 0;
    private Defines.CarData carData_ = new Defines.CarData();
    /// <summary>
    /// Step per frame shared by the slide (in local units) and the idle spin in Update (in
    /// degrees). At 0.75, a slide from 12 reaches 0 in 16 frames.
    /// </summary>
    private float movingSpeed_ = 0.75f;
    /// <summary>
    /// True while a slide or the start fade runs. Input handlers return early and Update stops
    /// spinning the car.
    /// </summary>
    private bool selecting_ = false;      //캐릭터 돌림판 갯수가 많아 조절한 값
    /// <summary>
    /// Handle returned by PlayEffect for the start sound. GameStart keeps fading while IsPlaying
    /// reports it. It stays empty when sound effects are off.
    /// </summary>
    private string startSound = string.Empty;

    //개발 서버
    [System.NonSerialized] public string NowServer = "dev";
    /// <summary>
    /// Only the exact string "dev" selects the development config file; any other value selects the
    /// live one.
    /// </summary>
    public string URL_appConfig
    {
        get
        {
            if (NowServer.Equals("dev")) { return "https://config.example/Gangstar/DEV/config.json"; }
            else { return "https://config.example/Gangstar/LIVE/config.json"; }
        }
    }
    #endregion

    void Start()
    {
        InitLobby();
    }

    /// <summary>
    /// InitXMLData comes first because the quality level, car count, car data and player data read
    /// below all come from GameDataManager.
    /// </summary>
    public void InitLobby()
    {
        //프레임
        Application.targetFrameRate = 60;

        GameDataManager.Instance.InitXMLData();             //▶ xml데이터 읽어옴
        UnityEngine.QualitySettings.SetQualityLevel(GameDataManager.Instance.QualityLevel, true);

        //서버에서 값 받아오기
        if (GameDataManager.Instance.PlayCnt == 0)
        {
            // Runs only before the first race. The request is asynchronous, so the config is
            // applied whenever the callback fires, and a failed request leaves the current values
            // untouched. int.Parse throws if any of the four fields is missing or not numeric.
            GOS_AppHelper.Instance.NetRequestUrl(URL_appConfig, null, (bool _result, object _data) =>
            {
                if (_result)
                {
                    //Json으로 값 정리
                    var _configJson = GOSHelper.MiniJSON.Json.Serialize(_data);
                    // The received object is turned back into JSON text so SimpleJSON can read the
                    // fields by name.
                    var obj = SimpleJSON.JSON.Parse(_configJson);
                    GameDataManager.Instance.SetClientAppConfig(int.Parse(obj["moregame"].Value), int.Parse(obj["Review"].Value), int.Parse(obj["interad"].Value), int.Parse(obj["ad_active"].Value));
                }
                return;
            });
            //▶▶ 최초 진입 로그
            GOS_AppHelper.Instance.FB_LogEvent("Account_Check");
        }

        MyGoldUpdate();     //▶돈 불러옴

        //타임스케일 원상복귀
        Time.timeScale = 1f;

        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);        //▶ 사운드 버튼
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_INGAME_START);        //▶ 사운드 인게임으로
        SoundManager.s_Inst.AddClip("Sounds/Lobby_bgm");                                        //▶ 사운드 로비 bgm

        // Builds every car model up front and parks it inactive under spareCarNode_. Physics is
        // turned off (kinematic, no gravity) so display models don't fall or drift. Later code
        // only moves and toggles these instances.
        for (int i = 0; i < GameDataManager.Instance.GetCarDataCount; i++)
        {
            var data = GameDataManager.Instance.GetCarData(i);
            var obj = Instantiate(data.prefabObj_);

            obj.transform.parent = spareCarNode_;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            obj.GetComponent<Rigidbody>().useGravity = false;
            obj.GetComponent<Rigidbody>().isKinematic = true;
            obj.SetActive(false);

            //Data.id가 1이 1번째 배열이 아닌 Key를 해당 id_의 -1로 사용
            carObjectList_.Add(data.id_ - 1, obj);
        }

        //▶▶ 차량 선택
        selectCar_ = GameDataManager.Instance.SelectCar;
        // prevSelectCar_ is still -1 here, so this coroutine hits no yield until its last line.
        // The car, labels and bars are therefore set before the code below runs.
        StartCoroutine(UpdateCarData());

        //실행
        selecting_ = false;

        //FadeInBG 초기값 아무것도 안 보임
        var color = fadeInBG_.color;
        // Start fully clear so GameStart can fade the screen to opaque.
        color.a = 0;
        fadeInBG_.color = color;

        //▶ 팝업 초기화
        optionObj_.SetActive(false);
        // All popup panels start hidden. The popup container itself is not touched here.
        rankObject_.gameObject.SetActive(false);
        buyObject_.SetActive(false);
        backPopupObj_.SetActive(false);

        //▶ 로딩 끄기
        if (LoadingManager.instance_ != null) LoadingManager.instance_.LoadEnd();

        //▶▶ 로비 진입 로그
        if (GameDataManager.Instance.GetPlayerData.AppOpenCnt_ == 1 && GameDataManager.Instance.PlayCnt == 0)
        {
            // AppOpenCnt_ of 1 with PlayCnt of 0 means the first app open before any race.
            GOS_AppHelper.Instance.FB_LogEvent("First_Lobby");
        }
        else
        {
            GOS_AppHelper.Instance.FB_LogEvent("Lobby");
        }

        if (GameDataManager.Instance.GetPlayerData.bgm_)
        {
            //▶▶ bgm 적용
            SoundManager.s_Inst.PlayBGM("Sounds/Lobby_bgm", true);
        }

        // Review, more-game and ad prompts are only considered after at least one race, that is,
        // when coming back to the lobby.
        if (GameDataManager.Instance.PlayCnt != 0)
        {
            CheckReviewNMoregameNAds();
        }
    }

    /// <summary>
    /// _bLeft is true when called from SelectCarLeft. The new car then enters from x = 12 and both
    /// cars move toward lower x by the same step each frame, so they slide together. Otherwise the
    /// new car enters from -12 and both move the other way.
    /// </summary>
    private IEnumerator UpdateCarData(bool _bLeft = false)
    {
        //car 정보
        carData_ = GameDataManager.Instance.GetCarData(selectCar_);

        //car의 회전을 설정
        carNode_.localRotation = Quaternion.Euler(new Vector3(0.0f, 180f, 0.0f));

        //다음 캐릭터가 나오는 동안 횡스크롤 보기를 위해 따로 받아옴
        var selectCarTrans = carObjectList_[selectCar_].transform;
        // carNode_ was reset to a 180-degree yaw just above, which clears the idle spin so each
        // car enters facing the same way.
        selectCarTrans.gameObject.SetActive(true);

        Transform prevCarTrans = null;
        // With no previous car the new car simply appears at the centre, without sliding.
        if (prevSelectCar_ != -1)
        {
            prevCarTrans = carObjectList_[prevSelectCar_].transform;

            if (_bLeft)
            {
                //현재 캐릭터 제일 오른쪽 배치
                selectCarTrans.transform.localPosition = new Vector3(12, 0f, 0f);

                // The loop stops once x reaches or passes 0. From 12 at 0.75 per frame that takes
                // 16 frames. The assignment after the loop removes any float drift.
                while (selectCarTrans.transform.localPosition.x > 0f)
                {
                    var trans = selectCarTrans.localPosition;
                    trans.x -= movingSpeed_;
                    selectCarTrans.localPosition = trans;

                    if (prevCarTrans != null)
                    {
                        trans = prevCarTrans.localPosition;
                        trans.x -= movingSpeed_;
                        prevCarTrans.localPosition = trans;
                    }

                    yield return null;
                }

                selectCarTrans.localPosition = Vector3.zero;
            }
            else
            {
                //현재 캐릭터 제일 왼쪽 배치
                selectCarTrans.transform.localPosition = new Vector3(-12f, 0f, 0f);

                // Mirror of the loop above: from -12, step up until x reaches or passes 0.
                while (selectCarTrans.transform.localPosition.x < 0f)
                {
                    var trans = selectCarTrans.localPosition;
                    trans.x += movingSpeed_;
                    selectCarTrans.localPosition = trans;

                    if (prevCarTrans != null)
                    {
                        trans = prevCarTrans.localPosition;
                        trans.x += movingSpeed_;
                        prevCarTrans.localPosition = trans;
                    }

                    yield return null;
                }

                selectCarTrans.localPosition = Vector3.zero;
            }

            // The old model goes back to the spare node, hidden, ready to be shown again later.
            if (prevCarTrans != null)
            {
                prevCarTrans.parent = spareCarNode_;
                prevCarTrans.gameObject.SetActive(false);
            }

        }

        // Moved under carNode_ only after the slide, so from now on it turns with the spin applied
        // in Update.
        selectCarTrans.parent = carNode_;
        selectCarTrans.transform.localPosition = Vector3.zero;

        //자동차 정보 띄우기
        carName_.text = carData_.name_;
        gunType_.text = GetGunType(carData_.gunType_);

        //캐릭터 구입 여부 판단
        bool bCarOwner = GameDataManager.Instance.CurrentGetCar();

        // Shows the buy button when CurrentGetCar reports the car as not owned, and the play
        // button otherwise.
        UpdateBuyBtn(!bCarOwner);

        //업그레이드 값에 따라서 UI를 비활성화로
        UpgradeCarValue();

        //실행 가능
        selecting_ = false;

        yield return null;
    }

    /// <summary>
    /// Redraws both upgrade buttons, their cost labels and three layers per stat for selectCar_. A
    /// car missing from a grade list counts as not owned and its button is disabled. Grade 4 is the
    /// cap.
    /// </summary>
    private void UpgradeCarValue()
    {
        var playerData = GameDataManager.Instance.GetPlayerData;
        var _UpgradeList = GameDataManager.Instance.GetUpgradeValue(selectCar_);

        int nHpGrade = 0, nSpeedGrade = 0;
        if (playerData.hpGradeList_.ContainsKey(selectCar_))
        {
            nHpGrade = playerData.hpGradeList_[selectCar_];
            if (nHpGrade < 4)
            {
                // Cost rule: grade 0 costs 12800 and grade g costs 12800 × 2g, so grade 1 costs
                // 25600, grade 2 costs 51200 and grade 3 costs 76800.
                uint _needGold = 0;

                if (nHpGrade == 0) _needGold = 12800;
                else _needGold = (uint)(12800 * (nHpGrade + nHpGrade));

                //표시용 Gold 설정
                if (_needGold >= 12800) hpUpgradeGold_.text = string.Format("{0:0,000}", _needGold);
                else hpUpgradeGold_.text = _needGold.ToString();

                // The button is usable only when gold covers the cost. Grey tint marks the
                // disabled state in every failing branch.
                if (GameDataManager.Instance.MyGold >= _needGold)
                {
                    upgradeHPImg_.color = Color.white;
                    upgradeHPBtn_.interactable = true;
                }
                else
                {
                    upgradeHPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    upgradeHPBtn_.interactable = false;
                }
            }
            else
            {
                upgradeHPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                upgradeHPBtn_.interactable = false;
            }

        }
        else
        {
            upgradeHPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            upgradeHPBtn_.interactable = false;
        }
        // The cost label shows only when the button is usable, so it hides for an unowned car, a
        // maxed car or too little gold.
        hpUpgradeGoldObj_.SetActive(upgradeHPBtn_.interactable);

        // Same rules and cost table as the HP block above, applied to speedGradeList_.
        if (playerData.speedGradeList_.ContainsKey(selectCar_))
        {
            nSpeedGrade = playerData.speedGradeList_[selectCar_];

            if (nSpeedGrade < 4)
            {
                uint _needGold = 0;

                if (nSpeedGrade == 0) _needGold = 12800;
                else _needGold = (uint)(12800 * (nSpeedGrade + nSpeedGrade));

                //표시용 Gold 설정
                if (_needGold >= 12800) speedUpgradeGold_.text = string.Format("{0:0,000}", _needGold);
                else speedUpgradeGold_.text = _needGold.ToString();

                if (GameDataManager.Instance.MyGold >= _needGold)
                {
                    upgradeSPImg_.color = Color.white;
                    upgradeSPBtn_.interactable = true;
                }
                else
                {
                    upgradeSPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    upgradeSPBtn_.interactable = false;
                }
            }
            else
            {
                upgradeSPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                upgradeSPBtn_.interactable = false;
            }

        }
        else
        {
            upgradeSPImg_.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            upgradeSPBtn_.interactable = false;
        }
        speedUpgradeGoldObj_.SetActive(upgradeSPBtn_.interactable);

        //증가 시키는 체력
        int hpVal = 0;
        //증가 시키는 속도
        float speedVal = 0.0f;

        //UI에 현재 레벨만큼 값 증가
        if (nHpGrade != 0 && nHpGrade <= 4)
        {
            // Sums upgrade entries 0 through grade-1; for example, grade 2 adds entries 0 and 1.
            for (int i = 0; i < nHpGrade; i++)
            {
                hpVal += _UpgradeList[i].hp_;
            }
        }

        if (nSpeedGrade != 0 && nSpeedGrade <= 4)
        {
            for (int i = 0; i < nSpeedGrade; i++)
            {
                // Speed gains are multiplied by 10 to match the 500 scale of the speed bar.
                speedVal += _UpgradeList[i].speed_ * 10.0f;
            }
        }

        //▶ Hp 이미지 변경, (기본 체력 + 현재 레벨까지 증가한 체력) / 10f
        hpImage_.fillAmount = (carData_.carHP_ + hpVal) / 10f;

        //▶ Speed 이미지 변경, (기본 속도 + 현재 레벨까지 증가한 속도) / 500f
        speedImage_.fillAmount = (carData_.speed_ + speedVal) / 500f;

        //▶▶ 다음 레벨 데이터를 추가하여 빨간 부분 표시
        if (nHpGrade < 4)
        {
            // Adds only the next entry (index = current grade), so the upgrade layer shows one
            // level beyond the current one. Example: base HP 3 with two +1 levels gives a fill of
            // 0.5, and the next +1 makes the upgrade layer 0.6.
            for (int i = nHpGrade; i < nHpGrade + 1; i++)
            {
                hpVal += _UpgradeList[i].hp_;
            }
        }

        if (nSpeedGrade < 4)
        {
            for(int i = nSpeedGrade ; i < nSpeedGrade + 1; i++)
            {
                // Same next-level step for speed, again scaled by 10.
                speedVal += _UpgradeList[i].speed_ * 10.0f;
            }
        }

        //┌▶ 다음 레벨로 업그레이드 했을 때 추가되는 체력 영역
        hpUpgradeImage_.fillAmount = (carData_.carHP_ + hpVal) / 10f;
        speedUpgradeImage_.fillAmount = (carData_.speed_ + speedVal) / 500f;

        // Resets the sums to total every list entry, which gives the position of the full-upgrade
        // marker.
        hpVal = 0;
        speedVal = 0;

        for(int i = 0; i < _UpgradeList.Count; i++)
        {
            hpVal += _UpgradeList[i].hp_;
            speedVal += _UpgradeList[i].speed_ * 10.0f;
        }

        //▼▶ 최대 업그레이드 체력 위치 지정
        float ySpot = (carData_.carHP_ + hpVal) / 10f, xSpot = (carData_.speed_ + speedVal) / 500f;

        // Marker x is the bar width times the full-upgrade fraction, and the current y is kept.
        // For example, a bar 300 wide at 0.8 puts the marker at 240.
        hpMaxBarTrans_.anchoredPosition = (Vector2)new Vector3(hpImage_.rectTransform.sizeDelta.x * ySpot             //▶ 해당 이미지의 크기 자체가 다르기 때문에
                                                                    , hpMaxBarTrans_.transform.localPosition.y                          //▶ 1번 이미지가 가장 먼저 출력되는 Y값 기준인 .y
                                                                    ,0f);
        speedMaxbarTrans_.anchoredPosition = (Vector2)new Vector3(speedImage_.rectTransform.sizeDelta.x * xSpot                 //▶ 해당 이미지의 크기 자체가 다르기 때문에
                                                                    , speedMaxbarTrans_.transform.localPosition.y                          //▶ 1번 이미지가 가장 먼저 출력되는 Y값 기준인 .y
                                                                    , 0f);
    }

    /// <summary>
    /// _active true means the car is not owned: show buy, hide play, and fill in the price labels.
    /// The cash label is always the same fixed text.
    /// </summary>
    private void UpdateBuyBtn(bool _active)
    {
        buyBtnObj_.SetActive(_active);
        playBtnObj_.SetActive(!_active);

        if (_active)
        {
            buyGoldValue_.text = string.Format("{0:0}", carData_.price_);
            buyCashValue_.text = string.Format("USD {0:#0.00}", 1.0);
        }
    }

    void Update()
    {
        // Back-key handling runs every frame, before the selecting_ check, so it still works
        // during slides and the fade.
        ApplicationQuit();     //▶ 포즈 상태에서도 동작

        // The idle spin only turns carNode_, so it pauses during a slide and the start fade.
        if (!selecting_)
        {
            //차량 회전
            carNode_.transform.localEulerAngles += Vector3.up * movingSpeed_;
        }
    }

    private void ApplicationQuit()
    {
        // Android back key, in order: close the more-game popup if shown, else close any open
        // popup, else quit the app.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (GOS_AppHelper.Instance.isShowMoreGame)
                {
                    GOS_AppHelper.Instance.Close_MoreGame();
                    return;
                }

                //옵션이 켜져있으면 닫아주기
                if (popupUIObject_.gameObject.activeSelf)
                {
                    OnClickPopupClose();
                }
                else
                {
                    Application.Quit();
                }
            }
        }
    }

    /// <summary>
    /// Maps the gun enum to its label. Values not listed return "GUN PISTOL".
    /// </summary>
    private string GetGunType(Defines.GUN_TYPE eType)
    {
        switch (eType)
        {
            case Defines.GUN_TYPE.PISTOL:
                return "PISTOL";
            case Defines.GUN_TYPE.HEAVY_PISTOL:
                return "HEAVY PISTOL";
            case Defines.GUN_TYPE.MINIGUN:
                return "MINIGUN";
            case Defines.GUN_TYPE.SHOTGUN:
                return "SHOTGUN";
            case Defines.GUN_TYPE.GRENADES:
                return "GRENADES";
            case Defines.GUN_TYPE.SUBMACHINEGUN:
                return "SUBMACHINEGUN";
        }
        return "GUN PISTOL";
    }

#region OnClickEvent

    /// <summary>
    /// The click sound plays before the selecting_ check, so it still sounds when the click is
    /// ignored.
    /// </summary>
    public void SelectCarLeft()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        if (selecting_)
        {
            return;
        }

        selecting_ = true;

        prevSelectCar_ = selectCar_;
        --selectCar_;
        // Wraps around: going left from index 0 lands on the last car.
        if (selectCar_ < 0)
        {
            selectCar_ = GameDataManager.Instance.GetCarDataCount - 1;
        }
        // Stored on GameDataManager so the choice is remembered beyond this screen.
        GameDataManager.Instance.SelectCar = selectCar_;

        StartCoroutine(UpdateCarData(true));
    }

    public void SelectCarRight()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        if (selecting_)
        {
            return;
        }

        selecting_ = true;

        prevSelectCar_ = selectCar_;
        ++selectCar_;
        // Going right past the last index wraps to 0.
        if (selectCar_ > GameDataManager.Instance.GetCarDataCount - 1)
        {
            selectCar_ = 0;
        }
        GameDataManager.Instance.SelectCar = selectCar_;

        StartCoroutine(UpdateCarData(false));
    }

    /// <summary>
    /// Checks ownership, the cap and gold itself rather than relying on the button state. On
    /// success it raises the grade, charges gold, saves and redraws.
    /// </summary>
    public void OnClickSpeedUpUpgrade()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        var playerData = GameDataManager.Instance.GetPlayerData;
        // Returns for a car not in the list (not owned) or already at grade 4.
        if (!playerData.speedGradeList_.ContainsKey(selectCar_) || playerData.speedGradeList_[selectCar_] >= 4)
        {
            return;
        }

        uint _needGold = 0;
        int _grade = playerData.speedGradeList_[selectCar_];

        if (_grade == 0) _needGold = 12800;
        else _needGold = (uint)(12800 * (_grade + _grade));

        if (GameDataManager.Instance.MyGold >= _needGold)
        {
            // The grade is raised before gold is taken; SavePlayerData then stores both changes
            // together.
            playerData.speedGradeList_[selectCar_] += 1;

            // upgradeFirst_ makes the first upgrade of either kind log as First_Upgrade. Clearing
            // it makes every later upgrade log as Car_Upgrade.
            if (GameDataManager.Instance.GetPlayerData.upgradeFirst_)
            {
                GameDataManager.Instance.GetPlayerData.upgradeFirst_ = false;
                //▼▶ 신규 유저 CarSpeed 업그레이드 기록
                GOS_AppHelper.Instance.FB_LogEvent("First_Upgrade", selectCar_.ToString(), "CarSpeed");
            }
            else
            {
                //▼▶ 이미 업그레이드 해봤던 유저 차량숫자, 업그레이드 종류 기록
                GOS_AppHelper.Instance.FB_LogEvent("Car_Upgrade", selectCar_.ToString(), "CarSpeed");
            }

            //한번 끄고 다시 재생, 외 이펙트 용 함수 호출
            UpgradeEffect_.SetActive(false);
            // The effect object was switched off just above, so turning it on again restarts it.
            StartCoroutine(UpgradeEffect());

            //골드 사용
            GameDataManager.Instance.MyGold -= _needGold;
            GameDataManager.Instance.SavePlayerData();

            //골드 사용하니깐 업데이트
            MyGoldUpdate();
        }

        // The redraw also runs when gold was short, bringing the buttons back in line with current
        // gold.
        UpgradeCarValue();
    }

    /// <summary>
    /// Same flow as OnClickSpeedUpUpgrade, applied to hpGradeList_ with the same cost table.
    /// </summary>
    public void OnClickHPUpgrade()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        var playerData = GameDataManager.Instance.GetPlayerData;
        if (!playerData.hpGradeList_.ContainsKey(selectCar_) || playerData.hpGradeList_[selectCar_] >= 4)
        {
            return;
        }

        uint _needGold = 0;
        int _grade = playerData.hpGradeList_[selectCar_];

        if (_grade == 0) _needGold = 12800;
        else _needGold = (uint)(12800 * (_grade + _grade));

        if (GameDataManager.Instance.MyGold >= _needGold)
        {
            playerData.hpGradeList_[selectCar_] += 1;

            if (GameDataManager.Instance.GetPlayerData.upgradeFirst_)
            {
                GameDataManager.Instance.GetPlayerData.upgradeFirst_ = false;
                //▼▶ 신규 유저 CarHP 업그레이드 기록
                GOS_AppHelper.Instance.FB_LogEvent("First_Upgrade", selectCar_.ToString(), "CarHP");
            }
            else
            {
                //▼▶ 이미 업그레이드 해봤던 유저 차량숫자, 업그레이드 종류 기록
                GOS_AppHelper.Instance.FB_LogEvent("Car_Upgrade", selectCar_.ToString(), "CarHP");
            }

            //한번 끄고 다시 재생, 외 이펙트 용 함수 호출
            UpgradeEffect_.SetActive(false);
            StartCoroutine(UpgradeEffect());

            //골드 사용
            GameDataManager.Instance.MyGold -= _needGold;
            GameDataManager.Instance.SavePlayerData();

            //골드 사용하니깐 업데이트
            MyGoldUpdate();
        }

        UpgradeCarValue();
    }

    /// <summary>
    /// Shows the upgrade effect for one second of scaled time, then hides it.
    /// </summary>
    IEnumerator UpgradeEffect()
    {
        //1초동안 재생되고 끄기
        UpgradeEffect_.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        UpgradeEffect_.SetActive(false);
    }

    /// <summary>
    /// Confirms a gold purchase opened by OnClickBuyCar. It relies on the gold check done when that
    /// popup opened. Ownership is recorded by adding grade-0 entries to both lists, and
    /// Dictionary.Add throws on a key already present, so this must only run for a car not yet
    /// owned.
    /// </summary>
    public void OnClickPopupButCar()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        var playerData = GameDataManager.Instance.GetPlayerData;

        playerData.hpGradeList_.Add(selectCar_, 0);
        playerData.speedGradeList_.Add(selectCar_, 0);

        GameDataManager.Instance.MyGold -= (uint)carData_.price_;
        GameDataManager.Instance.SavePlayerData();              //코인 갱신
        //▶▶ 인게임 재화로 구입하는 캐릭터 구매 기록
        GOS_AppHelper.Instance.FB_LogEvent("Buy_Car", "Money", "Gold");
        MyGoldUpdate();     //UI도 갱신

        // Owned count minus one; for example, with two entries the value is 1, which unlocks
        // Collector_1.
        int _getMyCar = playerData.hpGradeList_.Count - 1;
        BuyCarAchievement(_getMyCar);

        popupUIObject_.gameObject.SetActive(false);
        optionObj_.SetActive(false);
        rankObject_.gameObject.SetActive(false);
        buyObject_.SetActive(false);
        backPopupObj_.SetActive(false);

        UpdateBuyBtn(false);
        UpgradeCarValue();
    }

    /// <summary>
    /// Only values 1 to 8 unlock an achievement, each with progress 100. Any other value does
    /// nothing.
    /// </summary>
    private void BuyCarAchievement(int _getMyCar)
    {
        if (_getMyCar == 1)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_1, 100.0f);
        }
        else if (_getMyCar == 2)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_2, 100.0f);
        }
        else if (_getMyCar == 3)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_3, 100.0f);
        }
        else if (_getMyCar == 4)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_4, 100.0f);
        }
        else if (_getMyCar == 5)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_5, 100.0f);
        }
        else if (_getMyCar == 6)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_6, 100.0f);
        }
        else if (_getMyCar == 7)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_7, 100.0f);
        }
        else if (_getMyCar == 8)
        {
            GOS_AppHelper.Instance.GPGS_AGC_UnlockAchievement(Achievement.ACHI_ID.Achievement_Car_Collector_8, 100.0f);
        }
    }

    public void OnCilckRaceStart()
    {
        // Ignored during a slide or while a start fade is already running.
        if (selecting_)
        {
            return;
        }

        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            //▶ 게임 시작 소리
            startSound = SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_INGAME_START);
        }

        //▼▶▶ 재시작 분리와 GameStart 처리

        if (GameDataManager.Instance.GetPlayerData.AppOpenCnt_ == 1)
        {
            //계정 생성이 아닌 인게임 시작 기여도 파악에 필요한 로그
            if (GameDataManager.Instance.PlayCnt == 0)
            {
                //최초 게임 시작
                GOS_AppHelper.Instance.FB_LogEvent("First_Start", "StartCar", GameDataManager.Instance.GetSelectCarData());
            }
            else if (GameDataManager.Instance.PlayCnt == 1)
            {
                //2회차 기여도 확인 기록
                GOS_AppHelper.Instance.FB_LogEvent("Second_Start", "StartCar", GameDataManager.Instance.GetSelectCarData());
            }
            else
            {
                //일반적인 게임 시작
                GOS_AppHelper.Instance.FB_LogEvent("Game_Start", "StartCar", GameDataManager.Instance.GetSelectCarData());
            }
        }
        else
        {
            //계정 생성이 아닌 인게임 시작 기여도 파악에 필요한 로그
            GOS_AppHelper.Instance.FB_LogEvent("Game_Start", "StartCar", GameDataManager.Instance.GetSelectCarData());
        }

        // Incremented before the check below, so a PlayCnt of 1 there means this is the first
        // race.
        GameDataManager.Instance.PlayCnt++;         //플레이 횟수 추가
        GameDataManager.Instance.SavePlayerData();  //저장

        // The first race after the first app open shows the how-to-play popup first. OnGameStart
        // is passed as the callback that starts the fade afterwards.
        if (GameDataManager.Instance.GetPlayerData.AppOpenCnt_ == 1 && GameDataManager.Instance.PlayCnt == 1)
        {
            popupUIObject_.OnClickHowToPlay(OnGameStart);
        }
        else
        {
            // Started by name, so this string must match the coroutine method GameStart.
            StartCoroutine("GameStart");
        }
    }

    //▶▶ 게임 시작
    public void OnGameStart()
    {
        StartCoroutine("GameStart");
    }

    void OnApplicationQuit()
    {
        GOS_AppHelper.Instance.FB_LogEvent("App_Close");
    }

    /// <summary>
    /// Keeps selecting_ true until the scene changes. The loop runs while the start sound plays or
    /// alpha is at most 1. From 0 at 0.025 per frame that is about 41 frames, or longer if the
    /// sound lasts longer.
    /// </summary>
    IEnumerator GameStart()
    {
        //실행중에 못누르게
        selecting_ = true;

        //페이드인
        Color bgColor = fadeInBG_.color;

        while (SoundManager.s_Inst.IsPlaying(startSound) || bgColor.a <= 1.0f)
        {
            bgColor.a += 0.025f;
            fadeInBG_.color = bgColor;

            yield return null;
        }

        //▶ 화면 넘겨주기
        SceneManager.LoadScene("InGame");

        yield return null;
    }

    /// <summary>
    /// Opens the popup container with the ranking panel and its backdrop, refreshing the ranking
    /// first. Blocked while selecting_ is true.
    /// </summary>
    public void OnClickRanking()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        if (selecting_)
        {
            return;
        }
        popupUIObject_.gameObject.SetActive(true);
        rankObject_.gameObject.SetActive(true);
        rankObject_.UpdateRanking();
        backPopupObj_.SetActive(true);
    }

    /// <summary>
    /// Opens the popup container with the option panel and its backdrop after refreshing the
    /// settings display. Blocked while selecting_ is true.
    /// </summary>
    public void OnClickOption()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        if (selecting_)
        {
            return;
        }
        popupUIObject_.gameObject.SetActive(true);
        popupUIObject_.UpdatePopupSetting();
        optionObj_.SetActive(true);
        backPopupObj_.SetActive(true);
    }

    /// <summary>
    /// With _iap true the car is bought through the store. With false, the gold confirm popup opens
    /// only when gold covers the price; otherwise the click does nothing.
    /// </summary>
    public void OnClickBuyCar(bool _iap = false)
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        //IAP 결제
        if (_iap)
        {
            // The product id comes from GameDataManager for the selected car. On Complete the
            // purchase is finished and recorded by BuyIAPCheck, then the buttons and bars are
            // redrawn. Every other result is ignored.
            GOS_AppHelper.Instance.IAP_BuyProductID(GameDataManager.Instance.GetProductID(selectCar_), (GOS_AppHelper.PurchaseResult _iapResult, UnityEngine.Purchasing.Product _data) =>
            {
                switch (_iapResult)
                {
                    case GOS_AppHelper.PurchaseResult.Complete:
                        var _productId = _data.definition.id;
                        var _purchaseToken = _data.receipt;

                        //▶▶ 구매시 토큰을 삭제하지 않으면 재구매 불가
                        GOS_AppHelper.Instance.IAP_FinishPurchase(_productId);
                        GameDataManager.Instance.BuyIAPCheck(_productId);             //구매 여부 체크
                        UpdateBuyBtn(!GameDataManager.Instance.CurrentGetCar());
                        UpgradeCarValue();

                        //▶▶ 캐시 구매 기록
                        GOS_AppHelper.Instance.FB_LogEvent("Buy_Car", "Money", "Cash");

                        //업적 달성
                        Defines.PlayerData _playerData = GameDataManager.Instance.GetPlayerData;
                        // Same owned-count-minus-one rule as the gold purchase.
                        BuyCarAchievement(_playerData.hpGradeList_.Count - 1);

                        break;
                    case GOS_AppHelper.PurchaseResult.Cancel:
                    case GOS_AppHelper.PurchaseResult.Failed:
                    case GOS_AppHelper.PurchaseResult.SignatureInvalid:
                    case GOS_AppHelper.PurchaseResult.NotInitialized:
                        break;
                }
            });
        }
        else //인게임 골드로 결제
        {
            var _carData = GameDataManager.Instance.GetSelectCarData();
            if (GameDataManager.Instance.MyGold >= _carData.price_)
            {
                popupUIObject_.gameObject.SetActive(true);

                buyCarName_.text = _carData.name_;

                // Below 1000 plain ToString is used, because the "0,000" pattern zero-pads to four
                // digits; 500 would read 0,500.
                if (_carData.price_ >= 1000)
                {
                    buyCarGold_.text = string.Format("{0:0,000}", _carData.price_);
                }
                else
                {
                    buyCarGold_.text = _carData.price_.ToString();
                }

                buyObject_.SetActive(true);
                // The backdrop stays hidden while the buy confirmation is shown.
                backPopupObj_.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Closes every popup panel and the container, then saves player data.
    /// </summary>
    public void OnClickPopupClose()
    {
        if (GameDataManager.Instance.GetPlayerData.sfx_)
        {
            SoundManager.s_Inst.PlayEffect(Camera.main.transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);
        }

        popupUIObject_.gameObject.SetActive(false);
        optionObj_.SetActive(false);
        rankObject_.gameObject.SetActive(false);
        buyObject_.SetActive(false);
        backPopupObj_.SetActive(false);
        GameDataManager.Instance.SavePlayerData();
    }

    /// <summary>
    /// Shows all children of the given transform on press. OnClickBtnUp hides them again on
    /// release.
    /// </summary>
    public void OnClickBtnDown(Transform _trans)
    {
        for (int i = 0; i < _trans.childCount; i++)
        {
            _trans.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void OnClickBtnUp(Transform _trans)
    {
        for (int i = 0; i < _trans.childCount; i++)
        {
            _trans.GetChild(i).gameObject.SetActive(false);
        }
    }

    //▶ 조건부 코인표시
    private void MyGoldUpdate()
    {
        // Threshold of 1000 for the same zero-padding reason: 999 shows as 999 and 12800 as
        // 12,800.
        if (GameDataManager.Instance.MyGold >= 1000)
        {
            myGold_.text = string.Format("{0:0,000}", GameDataManager.Instance.MyGold);
        }
        else
        {
            myGold_.text = string.Format("{0:0}", GameDataManager.Instance.MyGold);
        }
    }

    /// <summary>
    /// The product id is chosen per platform and stays empty on other platforms. On Complete the
    /// purchase is finished and recorded by BuyIAPCheck, with no UI redraw here.
    /// </summary>
    public void NoAdsIAP()
    {
        string _productId = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _productId = "gangstarvscops.noads.ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            _productId = "gangstarvscops.noads.android";
        }
        GOS_AppHelper.Instance.IAP_BuyProductID(_productId, (GOS_AppHelper.PurchaseResult _iapResult, UnityEngine.Purchasing.Product _data) =>
        {
            switch (_iapResult)
            {
                case GOS_AppHelper.PurchaseResult.Complete:
                    var _boughtId = _data.definition.id;
                    var _purchaseToken = _data.receipt;

                    //▶▶ 구매시 토큰을 삭제하지 않으면 재구매 불가
                    GOS_AppHelper.Instance.IAP_FinishPurchase(_boughtId);
                    GameDataManager.Instance.BuyIAPCheck(_boughtId);             //구매 여부 체크

                    break;
                case GOS_AppHelper.PurchaseResult.Cancel:
                case GOS_AppHelper.PurchaseResult.Failed:
                case GOS_AppHelper.PurchaseResult.SignatureInvalid:
                case GOS_AppHelper.PurchaseResult.NotInitialized:
                    break;
            }
        });
    }

    public void IOS_Restore_NonConsumable()
    {
		// Restores earlier store purchases. For each Complete result the product is finished and
		// recorded, then the current car's buy/play state and bars are redrawn.
		GOS_AppHelper.Instance.IAP_RestorePurchase((GOS_AppHelper.PurchaseResult _iapResult,UnityEngine.Purchasing.Product _data)=>
		{
			switch (_iapResult)
			{
				case GOS_AppHelper.PurchaseResult.Complete:
					var _productId = _data.definition.id;
					var _purchaseToken = _data.receipt;

                    //▶▶ INAPP 구매 정보 사용
					GOS_AppHelper.Instance.IAP_FinishPurchase(_productId);

					GameDataManager.Instance.BuyIAPCheck(_productId);

                    UpdateBuyBtn(!GameDataManager.Instance.CurrentGetCar());
                    UpgradeCarValue();
					break;
				case GOS_AppHelper.PurchaseResult.Failed:
				case GOS_AppHelper.PurchaseResult.NotInitialized:
					break;
			}
		});
    }

    /// <summary>
    /// Shows at most one prompt per lobby visit, in priority order: review, then more-game, then an
    /// interstitial ad. A zero interval turns that prompt off and avoids a modulo by zero. For
    /// example, review_ of 3 fires at PlayCnt 3, 6 and 9 until isReview_ or reviewLater_ is set.
    /// </summary>
    public void CheckReviewNMoregameNAds()
    {
        Defines.PlayerData playerData = GameDataManager.Instance.GetPlayerData;

        if (playerData.review_ != 0 && GameDataManager.Instance.PlayCnt % playerData.review_ == 0 && !playerData.isReview_ && !GameDataManager.Instance.reviewLater_)
        {
            popupUIObject_.gameObject.SetActive(true);
            popupUIObject_.OnClickReview();
            return;
        }

        // With ads switched off or no-ads bought, both the more-game popup and the interstitial
        // are skipped.
        if (!GameDataManager.Instance.GetPlayerData.adsOn_Off_ || playerData.buyNoAds_)
        {
            return;
        }

        // On a more-game play count the method returns even if more-game isn't loaded, so no
        // interstitial is shown on that visit.
        if (playerData.moregame_ != 0 && GameDataManager.Instance.PlayCnt % playerData.moregame_ == 0 )
        {
            //▶▶ 모어게임이 로드되었으면, 모어게임 우선시
            if (GOS_AppHelper.Instance.isLoadedMoreGame)
            {
                GOS_AppHelper.Instance.FA_LogEvent("View_MoreGame");
                GOS_AppHelper.Instance.ShowPopup_MoreGame();
                GOS_AppHelper.Instance.FB_LogEvent("View_MoreGame");
            }
            return;
        }

        // The interstitial shows only when its interval matches and the helper reports one ready.
        if (playerData.interad_ != 0 && GameDataManager.Instance.PlayCnt % playerData.interad_ == 0 )
        {
            //▶▶ 전면광고가 준비되었으면 표시
            if (GOS_AppHelper.Instance.isViewInterAdsAble)
            {
                GOS_AppHelper.Instance.FA_LogEvent("View_InterAds");
                GOS_AppHelper.Instance.ShowInterAds();
                GOS_AppHelper.Instance.FB_LogEvent("View_InterAds");
            }
            return;
        }
    }
    #endregion
}
