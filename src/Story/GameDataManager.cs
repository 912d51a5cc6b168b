/*
 * Holds the game's data tables and the saved player record in a persistent singleton. InitXMLData
 * runs its work once. It loads the car, enemy, upgrade, checkpoint and weapon tables and converts
 * their rows into typed lists. It loads the player record from a binary file, or writes a default
 * one on first start. On iOS and Android it registers the in-app product IDs as unpurchased. The
 * player-record properties read playerData_ directly, so InitXMLData must run before they are
 * used. Changes made through them reach disk when SavePlayerData is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using MiniJSON;

public class GameDataManager : MonoBehaviour
{
    private static GameDataManager instance_ = null;

    /// <summary>
    /// Set after the first full load, so repeated InitXMLData calls only return true.
    /// </summary>
    private bool bLoad_ = false;
    /// <summary>
    /// The saved player record, null until InitXMLData loads or creates it.
    /// </summary>
    private Defines.PlayerData playerData_ = null;

    private XMLMyCar carData_ = new XMLMyCar();
    private XMLEmenyCar enemyData_ = new XMLEmenyCar();
    private XMLCheckPoint checkPointData_ = new XMLCheckPoint();
    private XMLUpgradeValue upgradeData_ = new XMLUpgradeValue();
    private XMLWeaponType weaponData_ = new XMLWeaponType();

    /// <summary>
    /// Typed rows built by CarLoadData from the table readers above, kept in table order.
    /// </summary>
    private List<Defines.CarData> carDataList_ = new List<Defines.CarData>();
    private List<Defines.EnemyData> enemyDataList_ = new List<Defines.EnemyData>();
    private List<Defines.CheckPointData> checkPointDataList_ = new List<Defines.CheckPointData>();
    private List<Defines.WeaponData> weaponDataList_ = new List<Defines.WeaponData>();

    /// <summary>
    /// Upgrade rows grouped by car number, each list kept in table order.
    /// </summary>
    private Dictionary<int, List<Defines.UpgradeValue>> upgradeValueList_ = new Dictionary<int, List<Defines.UpgradeValue>>();

    /// <summary>
    /// Maps product ID to a purchased flag. InitXMLData fills it for iOS or Android; on other
    /// platforms it stays empty.
    /// </summary>
    private Dictionary<string, bool> iapPurchasing_ = new Dictionary<string, bool>();
    public Dictionary<string, bool> IAPList
    {
        get { return iapPurchasing_; }
    }

    public int GetCarDataCount
    {
        get { return carDataList_.Count; }
    }
    public int GetEnemyDataCount
    {
        get { return enemyDataList_.Count; }
    }
    public int GetChechPointDataCount
    {
        get { return checkPointDataList_.Count; }
    }
    public int GetWeaponDataCount
    {
        get { return weaponDataList_.Count; }
    }
    /// <summary>
    /// Reads and writes the player record directly. The new value is stored to disk only by a later
    /// SavePlayerData.
    /// </summary>
    public uint MyGold
    {
        get
        {
            return playerData_.gold_;
        }
        set
        {
            playerData_.gold_ = value;
        }
    }
    /// <summary>
    /// Index into carDataList_ of the last chosen car. GetSelectCarData and CurrentGetCar both use
    /// it.
    /// </summary>
    public int SelectCar
    {
        get
        {
            return playerData_.lastSelectcar_;
        }
        set
        {
            playerData_.lastSelectcar_ = value;
        }
    }

    public int QualityLevel
    {
        get
        {
            return playerData_.quality_;
        }
        set
        {
            playerData_.quality_ = value;
        }
    }

    public Defines.PlayerData GetPlayerData
    {
        get { return playerData_; }
    }

    public static GameDataManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                GameObject newObject = new GameObject();
                newObject.name = "GameDataManager";
                instance_ = newObject.AddComponent<GameDataManager>();
                DontDestroyOnLoad(newObject);
            }
            return instance_;
        }
    }

    public int PlayCnt = 0;

    // Use this for initialization
    void Start()
    {
    }
    public bool reviewLater_;
    /// <summary>
    /// Copies the config values into the player record. Ads are on only when _ads equals 1, and any
    /// other value turns them off. Nothing is saved here.
    /// </summary>
    public void SetClientAppConfig(int _moreGame, int _review, int _interad, int _ads)
    {
        playerData_.moregame_ = _moreGame;
        playerData_.review_ = _review;
        playerData_.interad_ = _interad;

        if(_ads == 1)
        {
            playerData_.adsOn_Off_ = true;
        }
        else
        {
            playerData_.adsOn_Off_ = false;
        }
    }

    /// <summary>
    /// Indexes the list directly with the stored selection and no range check, unlike GetCarData.
    /// </summary>
    public Defines.CarData GetSelectCarData()
    {
        return carDataList_[playerData_.lastSelectcar_];
    }

    /// <summary>
    /// An index at or past the end falls back to the first car; for example, 9 with eight cars
    /// returns car 0.
    /// </summary>
    public Defines.CarData GetCarData(int _idx)
    {
        if(_idx >= carDataList_.Count)
        {
            return carDataList_[0];
        }

        return carDataList_[_idx];
    }

    /// <summary>
    /// Returns true once loading has happened. The tables must be read before CarLoadData converts
    /// them, which is why the Load calls come first.
    /// </summary>
    public bool InitXMLData()
    {
        if (!bLoad_)
        {
            // Data Load
            carData_.Load();
            enemyData_.Load();
            upgradeData_.Load();
            checkPointData_.Load();
            weaponData_.Load();

            CarLoadData();

            // Player Data Load
            if (PlayerPrefs.HasKey("FirstStart"))
            {
                // A missing or empty save file still ends with a default record, because
                // LoadPlayerData falls back to SavePlayerData(true).
                LoadPlayerData();
            }
            else
            {
                // On first run the key is set and a fresh default record is written.
                PlayerPrefs.SetInt("FirstStart", 0);
                SavePlayerData(true);
            }

            // In App Sales Load
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Every product starts unpurchased. The bLoad_ guard makes these Adds run only
                // once; a second Add of the same key would throw. The Android no-ads ID uses a
                // different suffix from the Android car IDs.
                iapPurchasing_.Add("gangstarvscops.noads.ios", false);  // No Ad
                iapPurchasing_.Add("gangstarvscops.unlockcar1.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar2.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar3.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar4.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar5.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar6.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar7.ios", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar8.ios", false);
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                iapPurchasing_.Add("gangstarvscops.noads.android", false);  // No Ad
                iapPurchasing_.Add("gangstarvscops.unlockcar1.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar2.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar3.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar4.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar5.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar6.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar7.aos", false);
                iapPurchasing_.Add("gangstarvscops.unlockcar8.aos", false);
            }
            bLoad_ = true;
        }

        return bLoad_;
    }

    /// <summary>
    /// Builds the car product ID from the car index plus a platform suffix, matching the IDs
    /// registered in InitXMLData. For example, car 3 on Android gives the unlockcar3 prefix
    /// followed by "aos". An index outside 1 to 8 yields only the suffix. On other platforms the
    /// prefix keeps its trailing dot and gets no suffix.
    /// </summary>
    public string GetProductID(int _selectCar)
    {
        string productID = string.Empty;
        switch (_selectCar)
        {
            case 1: productID = "gangstarvscops.unlockcar1."; break;
            case 2: productID = "gangstarvscops.unlockcar2."; break;
            case 3: productID = "gangstarvscops.unlockcar3."; break;
            case 4: productID = "gangstarvscops.unlockcar4."; break;
            case 5: productID = "gangstarvscops.unlockcar5."; break;
            case 6: productID = "gangstarvscops.unlockcar6."; break;
            case 7: productID = "gangstarvscops.unlockcar7."; break;
            case 8: productID = "gangstarvscops.unlockcar8."; break;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            productID += "ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            productID += "aos";
        }
        return productID;
    }

    /// <summary>
    /// Writes the current record to the save file in the persistent data path. File.Create
    /// truncates any older content first.
    /// </summary>
    public void SavePlayerData(bool _init = false)
    {
        BinaryFormatter formatter = new BinaryFormatter();

        FileStream file = File.Create(Application.persistentDataPath + "/GangStarPlayerData.dat");
        // A default record owns car 0 only, at grade 0 in both the HP and speed lists.
        // CurrentGetCar counts a car as owned when its index is present in hpGradeList_.
        if (_init)
        {
            playerData_ = new Defines.PlayerData();
            playerData_.hpGradeList_.Add(0, 0);
            playerData_.speedGradeList_.Add(0, 0);
        }
        formatter.Serialize(file, playerData_);
        file.Close();
    }

    /// <summary>
    /// Opens the save file, creating an empty one if it is absent. Only a non-empty file is
    /// deserialized, so an empty file leaves playerData_ as it was.
    /// </summary>
    bool LoadPlayerData()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/GangStarPlayerData.dat", FileMode.OpenOrCreate);

        if(null == file)
        {
            return false;
        }

        if (null != file && file.Length > 0)
        {
            playerData_ = (Defines.PlayerData)formatter.Deserialize(file);
        }
        
        file.Close();
        if (null == playerData_)
        {
            SavePlayerData(true);   // lost or empty file
        }

        return true;
    }

    /// <summary>
    /// The selected car counts as owned when hpGradeList_ has its index as a key.
    /// </summary>
    public bool CurrentGetCar()
    {
        return playerData_.hpGradeList_.ContainsKey(playerData_.lastSelectcar_);
    }

    /// <summary>
    /// An index past the last checkpoint reuses the last entry, so play beyond the table keeps the
    /// final settings.
    /// </summary>
    public Defines.CheckPointData GetCheckPointData(int _idx)
    {
        if(_idx >= checkPointDataList_.Count)
        {
            return checkPointDataList_[checkPointDataList_.Count - 1];
        }
        return checkPointDataList_[_idx];
    }

    /// <summary>
    /// Clears every list first, so calling it again rebuilds the lists rather than appending to
    /// them.
    /// </summary>
    void CarLoadData()
    {
        carDataList_.Clear();
        enemyDataList_.Clear();
        checkPointDataList_.Clear();
        weaponDataList_.Clear();
        upgradeValueList_.Clear();

        for (int i = 0; i < carData_.GetSize(); i++)
        {
            Defines.CarData tempData;
            tempData = new Defines.CarData();

            // Numbers are parsed with double.Parse and the invariant culture, so a "." decimal
            // reads the same on any device locale. Integer fields are truncated afterwards, so
            // "3.0" becomes 3 and "2.9" becomes 2.
            tempData.id_ = (int)double.Parse(carData_.GetcarNo(i), CultureInfo.InvariantCulture);
            tempData.name_ = carData_.GetcarName(i);
            tempData.prefabName_ = carData_.GetprefabName(i);
            tempData.price_ = (float)double.Parse(carData_.GetcarPrice(i), CultureInfo.InvariantCulture);
            tempData.speed_ = (float)double.Parse(carData_.GetcarSpeed(i), CultureInfo.InvariantCulture);
            tempData.turbo_ = ((float)double.Parse(carData_.GetcarTurbo(i), CultureInfo.InvariantCulture));
            tempData.gunType_ = (Defines.GUN_TYPE)(int)double.Parse(carData_.GetcarGuntype(i), CultureInfo.InvariantCulture);
            tempData.carHP_ = (int)double.Parse(carData_.GetcarHealth(i), CultureInfo.InvariantCulture);

            // Loads the prefab from Resources under Prefab/Character/ using the table's prefab
            // name. If the asset is not found, prefabObj_ is left null.
            tempData.prefabObj_ = Resources.Load("Prefab/Character/" + tempData.prefabName_) as GameObject;
            carDataList_.Add(tempData);
        }

        for (int i = 0; i < enemyData_.GetSize(); i++)
        {
            Defines.EnemyData tempData;
            tempData = new Defines.EnemyData();

            tempData.id_ = (int)double.Parse(enemyData_.GetenemyNo(i), CultureInfo.InvariantCulture);
            tempData.name_ = enemyData_.GetenemyName(i);
            tempData.prefabName_ = enemyData_.GetprefabName(i);
            tempData.rewardPrice_ = (float)double.Parse(enemyData_.GetenemyRewardprice(i), CultureInfo.InvariantCulture);
            tempData.speed_ = (float)double.Parse(enemyData_.GetenemySpeed(i), CultureInfo.InvariantCulture);
            tempData.type_ = (int)double.Parse(enemyData_.GetenemyType(i), CultureInfo.InvariantCulture);

            enemyDataList_.Add(tempData);
        }

        for (int i = 0; i < weaponData_.GetSize(); i++)
        {
            Defines.WeaponData tempData;
            tempData = new Defines.WeaponData();
            tempData.id_ = (int)double.Parse(weaponData_.GetweaponNo(i), CultureInfo.InvariantCulture);
            tempData.weaponName_ = weaponData_.GetweaponName(i);
            tempData.prefabName_ = weaponData_.GetprefabName(i);
            tempData.damage_ = (float)double.Parse(weaponData_.GetweaponDamag(i), CultureInfo.InvariantCulture);
            tempData.range_ = (float)double.Parse(weaponData_.GetweaponRange(i), CultureInfo.InvariantCulture);
            tempData.speed_ = (float)double.Parse(weaponData_.GetweaponSpeed(i), CultureInfo.InvariantCulture);
            tempData.magazineBullet_ = (int)double.Parse(weaponData_.GetweaponBullets(i), CultureInfo.InvariantCulture);
            tempData.interval_ = (float)double.Parse(weaponData_.GetweaponInterval(i), CultureInfo.InvariantCulture);
            tempData.reloadTime_ = (float)double.Parse(weaponData_.Getreload(i), CultureInfo.InvariantCulture);

            weaponDataList_.Add(tempData);
        }

        for (int i = 0; i < checkPointData_.GetSize(); i++)
        {
            Defines.CheckPointData tempData;
            tempData = new Defines.CheckPointData();

            tempData.checkCnt_ = (float)double.Parse(checkPointData_.GetcheckPointDistance(i), CultureInfo.InvariantCulture);
            tempData.minReward_ = (int)double.Parse(checkPointData_.GetminReward(i), CultureInfo.InvariantCulture);
            tempData.enemyMaxCnt_ = (int)double.Parse(checkPointData_.GetmaxReward(i), CultureInfo.InvariantCulture);
            tempData.deceaseTime_ = (float)double.Parse(checkPointData_.GetdecreaseTime(i), CultureInfo.InvariantCulture);
            tempData.deceaseDuration_ = (float)double.Parse(checkPointData_.GetdeceraseDuration(i), CultureInfo.InvariantCulture);
            tempData.deceaseReward_ = (int)double.Parse(checkPointData_.GetdecreaseReward(i), CultureInfo.InvariantCulture);
            checkPointDataList_.Add(tempData);
        }

        for (int i = 0; i < upgradeData_.GetSize(); ++i )
        {
            Defines.UpgradeValue tempData;
            tempData = new Defines.UpgradeValue();
            
            // Rows are grouped by car number: the first row for a car starts its list and later
            // rows append to it. For example, rows for car 2 with grades 0, 1 and 2 become one
            // list under key 2, in that order.
            if(!upgradeValueList_.ContainsKey((int)double.Parse(upgradeData_.GetcarNo(i), CultureInfo.InvariantCulture)))
            {
                // Not Key
                tempData.grade_ = (int)double.Parse(upgradeData_.Getgrade(i), CultureInfo.InvariantCulture);
                tempData.hp_ = (int)double.Parse(upgradeData_.GetCarHP(i), CultureInfo.InvariantCulture);
                tempData.speed_ = (float)double.Parse(upgradeData_.GetCarSpeed(i), CultureInfo.InvariantCulture);

                List<Defines.UpgradeValue> tempList = new List<Defines.UpgradeValue>();
                tempList.Add(tempData);
                upgradeValueList_[(int)double.Parse(upgradeData_.GetcarNo(i), CultureInfo.InvariantCulture)] = tempList;
            }
            else
            {
                // have already key
                tempData.grade_ = (int)double.Parse(upgradeData_.Getgrade(i), CultureInfo.InvariantCulture);
                tempData.hp_ = (int)double.Parse(upgradeData_.GetCarHP(i), CultureInfo.InvariantCulture);
                tempData.speed_ = (float)double.Parse(upgradeData_.GetCarSpeed(i), CultureInfo.InvariantCulture);

                List<Defines.UpgradeValue> tempList = upgradeValueList_[(int)double.Parse(upgradeData_.GetcarNo(i), CultureInfo.InvariantCulture)];
                tempList.Add(tempData);
            }
        }
    }

    public List<Defines.UpgradeValue> GetUpgradeValue(int _idx)
    {
        // The lists are keyed by car number, one higher than the index passed in, so index 0 reads
        // key 1.
        return upgradeValueList_[_idx + 1];
    }

    public Defines.WeaponData GetWeaponData(Defines.GUN_TYPE _eType)
    {
        // Weapon rows are indexed by gun type minus one, so the enum value 1 maps to the first
        // row.
        return weaponDataList_[(int)(_eType-1)];
    }

    /// <summary>
    /// Records a completed purchase in the player record. A no-ads product in any of its three
    /// spellings sets buyNoAds_. An unlockcarN product adds car N to both grade lists at grade 0,
    /// and Dictionary.Add throws if that car is already present. An unmatched ID changes nothing,
    /// but the record is saved either way.
    /// </summary>
    public void BuyIAPCheck(string _product)
    {
        if (_product.CompareTo("gangstarvscops.noads.ios") == 0 || _product.CompareTo("gangstarvscops.noads.aos") == 0
            || _product.CompareTo("gangstarvscops.noads.android") == 0)
        {
            playerData_.buyNoAds_ = true;
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar1.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar1.aos") == 0)
        {
            playerData_.hpGradeList_.Add(1, 0);
            playerData_.speedGradeList_.Add(1, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar2.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar2.aos") == 0)
        {
            playerData_.hpGradeList_.Add(2, 0);
            playerData_.speedGradeList_.Add(2, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar3.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar3.aos") == 0)
        {
            playerData_.hpGradeList_.Add(3, 0);
            playerData_.speedGradeList_.Add(3, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar4.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar4.aos") == 0)
        {
            playerData_.hpGradeList_.Add(4, 0);
            playerData_.speedGradeList_.Add(4, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar5.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar5.aos") == 0)
        {
            playerData_.hpGradeList_.Add(5, 0);
            playerData_.speedGradeList_.Add(5, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar6.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar6.aos") == 0)
        {
            playerData_.hpGradeList_.Add(6, 0);
            playerData_.speedGradeList_.Add(6, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar7.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar7.aos") == 0)
        {
            playerData_.hpGradeList_.Add(7, 0);
            playerData_.speedGradeList_.Add(7, 0);
        }
        else if (_product.CompareTo("gangstarvscops.unlockcar8.ios") == 0 || _product.CompareTo("gangstarvscops.unlockcar8.aos") == 0)
        {
            playerData_.hpGradeList_.Add(8, 0);
            playerData_.speedGradeList_.Add(8, 0);
        }

        SavePlayerData();
    }
}
