/*
 * Collects constants and plain data types that the game shares, nested in Defines. These are tag
 * names, sound resource names, the prefab path prefix and a move speed, plus enums for guns and
 * game state. There are also data classes for cars, enemies, weapons, checkpoints and upgrade
 * values. PlayerData, the one class marked [Serializable], holds the player's progress, settings
 * and app options, and its field initializers give a new player's values. OBJECT_VALUE pairs an
 * effect object with a collision object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Defines
{
    public class STATIC_DATA
    {
        // Object Tag
        public const string OBJECT_TAG_GROUND = "Ground";
        /// <summary>
        /// Tags are compared as exact strings. Untagged is the tag every new GameObject starts
        /// with, and the host builds its obstacles with these same strings as both tag and name.
        /// </summary>
        public const string OBJECT_TAG_UNTAGGED = "Untagged";
        public const string OBJECT_TAG_ENEMY = "Enemy";
        public const string OBJECT_TAG_PALMTREE = "PalmTree";
        public const string OBJECT_TAG_NORMALTREE = "NormalTree";
        public const string OBJECT_TAG_CACTUS_01 = "Cactus01";
        public const string OBJECT_TAG_CACTUS_02 = "Cactus02";
        public const string OBJECT_TAG_FLOWERPOT_A = "FlowerpotA";
        public const string OBJECT_TAG_FLOWERPOT_B = "FlowerpotB";

        // Sound (Resources/Sounds/)
        public const string SOUND_BUTTON_CLICK = "Button_Click";
        public const string SOUND_INGAME_START = "Ingame_Start";
        public const string SOUND_GAME_MISSION_PREV = "Game_Mission_Prev";
        public const string SOUND_MISSION_START = "Mission_Start";
        public const string SOUND_MISSION_COMPLETE = "Mission_Complete";
        public const string SOUND_POLICE_RATIO = "Police_Radio";
        public const string SOUND_POLICE_SILEN = "Police_Siren";
        public const string SOUND_ESCAPER = "Escaper";
        public const string SOUND_GUN_SHOT = "Gun_Shot";
        public const string SOUND_CAR_CRASH = "Car_Crash";

        // Resources/Prefab/
        public const string RESOURCE_PATH = "Prefab/";

        public const float moveSpeed_ = 10.0f;
    }

    public enum GUN_TYPE
    {
        /// <summary>
        /// Numbering starts at 1, so SUBMACHINEGUN is 6, and the value 0, a GUN_TYPE field's
        /// default, names no gun.
        /// </summary>
        PISTOL = 1,
        HEAVY_PISTOL,
        MINIGUN,
        SHOTGUN,
        GRENADES,
        SUBMACHINEGUN
    }

    public enum GAME_STATE
    {
        /// <summary>
        /// READY is 0, and so it is the value a GAME_STATE field holds before it is set.
        /// </summary>
        READY,
        PLAYING,
        RESULT
    }

    public class CarData
    {
        public int id_;
        public string name_;
        public string prefabName_;
        public float price_;
        public float speed_;
        public float turbo_;
        public GUN_TYPE gunType_;
        public int carHP_;
        public GameObject prefabObj_;
    }

    public class EnemyData
    {
        public int id_;
        public string name_;
        public string prefabName_;
        public float rewardPrice_;
        public float speed_;
        public int type_;
    }

    public class WeaponData
    {
        public int id_;
        public string weaponName_;
        public string prefabName_;
        public float damage_;
        public float range_;
        public float speed_;
        public int magazineBullet_;
        public float interval_;
        public float reloadTime_;
    }

    public class CheckPointData
    {
        public float checkCnt_;
        public int minReward_;
        public int enemyMaxCnt_;
        public float deceaseTime_;
        public float deceaseDuration_;
        public int deceaseReward_;
    }

    public class UpgradeValue
    {
        public int grade_;
        public int hp_;
        public float speed_;
    }

    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Unsigned, so gold ranges from 0 to 4,294,967,295.
        /// </summary>
        public uint gold_ = 0;
        public int lastSelectcar_ = 0;
        public int quality_ = 0;
        public int AppOpenCnt_ = 0;

        // Key : car index, Value : grade
        public Dictionary<int, int> hpGradeList_ = new Dictionary<int, int>();
        /// <summary>
        /// Keyed the same way as hpGradeList_. A car missing from a list has no grade recorded
        /// there.
        /// </summary>
        public Dictionary<int, int> speedGradeList_ = new Dictionary<int, int>();
        public bool upgradeFirst_ = true;

        public int bestMission_ = 0;
        public float bestPlayTime_ = 0.0f;

        /// <summary>
        /// Both sounds start on. LobbyPopupUI shows one switch of each on/off pair from these two
        /// values.
        /// </summary>
        public bool bgm_ = true;
        public bool sfx_ = true;

        // Client App Config
        public int moregame_ = 0;
        public int review_ = 0;
        public int interad_ = 0;
        public bool adsOn_Off_ = true;
        public bool buyNoAds_ = false;
        public bool isReview_ = false;
    }

    public struct OBJECT_VALUE
    {
        public GameObject Effect_;
        public GameObject Collision_;
    }
}
