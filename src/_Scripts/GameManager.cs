/*
 * Runs one play session as a scene-wide singleton. On startup it builds six pools of inactive
 * destroy effects, loads game data and sounds, spawns the selected car as the player character,
 * and sets up enemies, bullets and the map before resetting. Each frame it ticks the character and
 * enemies only while the state is PLAYING and handles the Android back key. In LateUpdate it keeps
 * the camera at a fixed offset above the living character. GameStart, Result, ResetGame and
 * AdsResetGame let other code move the session between states.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their Start onward; a second GameManager
    /// would replace the first.
    /// </summary>
    public static GameManager instance_ = null;

    private Character character_;
    /// <summary>
    /// Only PLAYING lets Update advance the character and enemies; GameStart sets it and Result
    /// moves it away.
    /// </summary>
    private Defines.GAME_STATE currentGameState_;
    private float fPlayTime_;

    [SerializeField] private GameObject sourceCactusDestroy_01;
    [SerializeField] private GameObject sourceCactusDestroy_02;
    [SerializeField] private GameObject sourceFlowerpotDestroy_01;
    [SerializeField] private GameObject sourceFlowerpotDestroy_02;
    [SerializeField] private GameObject sourceTreeDestroyEffect_01;
    [SerializeField] private GameObject sourceTreeDestroyEffect_02;
    [SerializeField] public Material enemyMaterial_;
    [SerializeField] public Skidmarks skidMarks_;

    /// <summary>
    /// Filled in Start with five inactive copies of the matching source prefab, placed at the
    /// origin.
    /// </summary>
    [HideInInspector] public List<GameObject> cactus01DestroyEffectList_ = null;
    [HideInInspector] public List<GameObject> cactus02DestroyEffectList_ = null;
    [HideInInspector] public List<GameObject> flowerPot01DestroyEffectList_ = null;
    [HideInInspector] public List<GameObject> flowerPot02DestroyEffectList_ = null;

    [HideInInspector] public List<GameObject> treeDestroyEffectList_ = null;
    [HideInInspector] public List<GameObject> treeDestroy02EffectList_ = null;

    public Character GetCharacter { get { return character_; } }
    public Transform CharacterPosition { get { return character_.transform; } }
    public float CharacterHP { get { return character_.CurrentHP; } }
    public float CharacterMaxHP { get { return character_.MaxHP; } }
    public float GamePlayTime { get { return fPlayTime_; } set { fPlayTime_ = value; } }
    public Defines.GAME_STATE GetGameState { get { return currentGameState_; } }

    void Awake()
    {
        instance_ = this;
    }

    void Start()
    {
        Application.targetFrameRate = 60;

        InstantiateDestory(sourceTreeDestroyEffect_01, ref treeDestroyEffectList_, 5);
        InstantiateDestory(sourceTreeDestroyEffect_02, ref treeDestroy02EffectList_, 5);
        InstantiateDestory(sourceCactusDestroy_01, ref cactus01DestroyEffectList_, 5);
        InstantiateDestory(sourceCactusDestroy_02, ref cactus02DestroyEffectList_, 5);
        InstantiateDestory(sourceFlowerpotDestroy_01, ref flowerPot01DestroyEffectList_, 5);
        InstantiateDestory(sourceFlowerpotDestroy_02, ref flowerPot02DestroyEffectList_, 5);

        // Game data must be loaded before GetSelectCarData below reads the chosen car.
        GameDataManager.Instance.InitXMLData();

        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_BUTTON_CLICK);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_GAME_MISSION_PREV);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_MISSION_START);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_POLICE_RATIO);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_ESCAPER);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_POLICE_SILEN);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_GUN_SHOT);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_MISSION_COMPLETE);                
        SoundManager.s_Inst.AddClip("Sounds/" + Defines.STATIC_DATA.SOUND_CAR_CRASH);

        SoundManager.s_Inst.AddClip("Sounds/Cops_Helicopter");
        SoundManager.s_Inst.AddClip("Sounds/Reload");

        Defines.CarData carData = GameDataManager.Instance.GetSelectCarData();

        // The character has to exist before ResetGame, which calls InitActor on it, and before
        // Update or LateUpdate use character_.
        character_ = Instantiate(carData.prefabObj_).GetComponent<Character>();
        character_.transform.localPosition = Vector3.zero;

        EnemyManager.Instance.InitEnemyMgr(5);
        BulletManager.Instance.InitBulletMgr(15);

        MapManager.instance_.InitMap();
        ResetGame();
    }

    public void ResetGame()
    {
        character_.InitActor(false);
        EnemyManager.Instance.EnemyAllDead();
        EnemyManager.Instance.ResetEnemy();
        MapManager.instance_.SetCheckPoint(true);
        GameUIManager.instance_.ResetUI();

        // Zeroing play time here makes a full reset restart the clock, unlike AdsResetGame.
        fPlayTime_ = 0f;
    }

    /// <summary>
    /// Revives the character and clears enemies but keeps the enemy reset state, checkpoint and
    /// play time, so the run continues instead of restarting.
    /// </summary>
    public void AdsResetGame()
    {
        character_.InitActor(false);
        EnemyManager.Instance.EnemyAllDead();
        GameUIManager.instance_.ContinueGame();
    }

    public void GameStart()
    {
        currentGameState_ = Defines.GAME_STATE.PLAYING;       
    }

    private void Update()
    {
        ApplicationQuit();

        if (currentGameState_ == Defines.GAME_STATE.PLAYING)
        {            
            character_.ActorUpdate();
            EnemyManager.Instance.ObjectmanagerUpdate();
        }
    }

    private void ApplicationQuit()
    {
        // Escape is handled by the first matching case only: close the more-games panel, else
        // unpause, else pause a living character, else leave the busted screen, else leave the
        // result screen.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (TORREREN_AppHelper.Instance.isShowMoreGame)
            {
                TORREREN_AppHelper.Instance.Close_MoreGame();
            }
            else if (GameUIManager.instance_.isPause)
            {
                GameUIManager.instance_.OnClickPause(false);
            }
            else if (!character_.IsDead)
            {
                GameUIManager.instance_.OnClickPause(true);
            }
            else if (GameUIManager.instance_.IsBustUIActive)
            {
                GameUIManager.instance_.OnClickBustedResult();
            }
            else if (GameUIManager.instance_.IsResultUIActive)
            {
                GameUIManager.instance_.OnClickLobbyBackBtn();
            }
        }
    }

    void LateUpdate()
    {
        // Before Start has spawned the character there is nothing to follow.
        if (instance_.GetCharacter == null)
        {
            return;
        }

        if (character_.IsDead == false)
        {
            // With t fixed at 1 the Lerp returns its end point, so the camera sits exactly at the
            // character plus (6, 23, -17). A car at (10, 0, 5) puts the camera at (16, 23, -12).
            // While the character is dead the camera stays where it was.
            Vector3 mainCameraPos = Vector3.Lerp(character_.transform.localPosition, character_.transform.localPosition + new Vector3(6f, 23f, -17f), 1f);
            Camera.main.transform.localPosition = mainCameraPos;
        }
    }

    public void Result()
    {        
        // Leaving PLAYING stops Update from ticking the character and enemies while the busted UI
        // shows.
        currentGameState_ = Defines.GAME_STATE.RESULT;
        GameUIManager.instance_.BustedUI();
    }

    /// <summary>
    /// Appends _count inactive clones of _resource at the origin with no rotation; it adds rather
    /// than replaces, so a second call grows the pool.
    /// </summary>
    void InstantiateDestory(GameObject _resource, ref List<GameObject> _destroyList, int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            GameObject newObj = Instantiate(_resource);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            newObj.SetActive(false);
            _destroyList.Add(newObj);
        }
    }

    public void CharacterHPMax()
    {
        character_.CurrentHPMax();
    }
}
