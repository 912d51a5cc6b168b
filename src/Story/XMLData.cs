/*
 * Turns the game's tables, kept as XML text assets, into string cells looked up by row index and
 * column name. Load reads the whole asset through Resources and keeps the root's element children
 * in order, skipping other nodes. GetValue then reads one attribute of one kept row. Each subclass
 * binds a file name in its constructor and wraps GetValue with one getter per column, so every
 * cell reaches callers as text to parse. Load has to run first: before it, GetSize is 0 and any
 * getter throws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// Reads the table Resources/XML/<fileName_>: one element a row, one attribute a column.
public class XMLData
{
    private string fileName_;
    private List<XmlElement> rowList_ = new List<XmlElement>();

    public XMLData(string _fileName)
    {
        fileName_ = _fileName;
    }

    public void Load()
    {
        // Resources paths have no extension, so XMLMyCar loads XML/MyCar. With no TextAsset there,
        // textAsset is null and the next line throws.
        TextAsset textAsset = Resources.Load("XML/" + fileName_) as TextAsset;
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        // Clearing first makes a second Load replace the rows rather than add to them.
        rowList_.Clear();
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            if (node is XmlElement)
            {
                rowList_.Add((XmlElement)node);
            }
        }
    }

    public int GetSize()
    {
        return rowList_.Count;
    }

    protected string GetValue(int _idx, string _column)
    {
        // GetAttribute gives an empty string when the row has no such attribute. An index outside
        // 0 to GetSize() - 1 throws.
        return rowList_[_idx].GetAttribute(_column);
    }
}

public class XMLMyCar : XMLData
{
    public XMLMyCar() : base("MyCar") { }

    /// <summary>
    /// Each column name here must match the XML attribute exactly, case and spelling included, or
    /// the getter quietly returns an empty string.
    /// </summary>
    public string GetcarNo(int _idx) { return GetValue(_idx, "carNo"); }
    public string GetcarName(int _idx) { return GetValue(_idx, "carName"); }
    public string GetprefabName(int _idx) { return GetValue(_idx, "prefabName"); }
    public string GetcarPrice(int _idx) { return GetValue(_idx, "carPrice"); }
    public string GetcarSpeed(int _idx) { return GetValue(_idx, "carSpeed"); }
    public string GetcarTurbo(int _idx) { return GetValue(_idx, "carTurbo"); }
    public string GetcarGuntype(int _idx) { return GetValue(_idx, "carGuntype"); }
    public string GetcarHealth(int _idx) { return GetValue(_idx, "carHealth"); }
}

public class XMLEmenyCar : XMLData
{
    public XMLEmenyCar() : base("EnemyCar") { }

    public string GetenemyNo(int _idx) { return GetValue(_idx, "enemyNo"); }
    public string GetenemyName(int _idx) { return GetValue(_idx, "enemyName"); }
    public string GetprefabName(int _idx) { return GetValue(_idx, "prefabName"); }
    public string GetenemyRewardprice(int _idx) { return GetValue(_idx, "enemyRewardprice"); }
    public string GetenemySpeed(int _idx) { return GetValue(_idx, "enemySpeed"); }
    public string GetenemyType(int _idx) { return GetValue(_idx, "enemyType"); }
}

public class XMLCheckPoint : XMLData
{
    public XMLCheckPoint() : base("CheckPoint") { }

    public string GetcheckPointDistance(int _idx) { return GetValue(_idx, "checkPointDistance"); }
    public string GetminReward(int _idx) { return GetValue(_idx, "minReward"); }
    public string GetmaxReward(int _idx) { return GetValue(_idx, "maxReward"); }
    public string GetdecreaseTime(int _idx) { return GetValue(_idx, "decreaseTime"); }
    public string GetdeceraseDuration(int _idx) { return GetValue(_idx, "deceraseDuration"); }
    public string GetdecreaseReward(int _idx) { return GetValue(_idx, "decreaseReward"); }
}

public class XMLUpgradeValue : XMLData
{
    public XMLUpgradeValue() : base("UpgradeValue") { }

    public string GetcarNo(int _idx) { return GetValue(_idx, "carNo"); }
    public string Getgrade(int _idx) { return GetValue(_idx, "grade"); }
    public string GetCarHP(int _idx) { return GetValue(_idx, "CarHP"); }
    public string GetCarSpeed(int _idx) { return GetValue(_idx, "CarSpeed"); }
}

public class XMLWeaponType : XMLData
{
    public XMLWeaponType() : base("WeaponType") { }

    public string GetweaponNo(int _idx) { return GetValue(_idx, "weaponNo"); }
    public string GetweaponName(int _idx) { return GetValue(_idx, "weaponName"); }
    public string GetprefabName(int _idx) { return GetValue(_idx, "prefabName"); }
    public string GetweaponDamag(int _idx) { return GetValue(_idx, "weaponDamag"); }
    public string GetweaponRange(int _idx) { return GetValue(_idx, "weaponRange"); }
    public string GetweaponSpeed(int _idx) { return GetValue(_idx, "weaponSpeed"); }
    public string GetweaponBullets(int _idx) { return GetValue(_idx, "weaponBullets"); }
    public string GetweaponInterval(int _idx) { return GetValue(_idx, "weaponInterval"); }
    public string Getreload(int _idx) { return GetValue(_idx, "reload"); }
}
