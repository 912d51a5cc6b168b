/*
 * Pools enemies in a persistent singleton and spawns them around the player. ObjectmanagerUpdate
 * works only while IsRespwan is true and a character exists. It then spawns at most one enemy per
 * half second while the visible count is below the current checkpoint's enemyMaxCnt_. It also
 * calls ActorUpdate with the character's position on each enemy in the visible list. ResetEnemy
 * and DestoryEnemy set the spawn clock that this check reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManager : ObjectPool<Enemy>
{
    private static EnemyManager instance_ = null;

    /// <summary>
    /// currentRespwanTime is when the last spawn happened; respwanTime is the minimum gap between
    /// spawns, in seconds.
    /// </summary>
    private float currentRespwanTime, respwanTime = 0.5F;
    private bool isRespwan = false;
    public bool IsRespwan
    {
        get { return isRespwan; }
        set { isRespwan = value; }
    }

    public static EnemyManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                GameObject newObject = new GameObject();
                newObject.name = "EnemyManager";
                instance_ = newObject.AddComponent<EnemyManager>();
                DontDestroyOnLoad(newObject);
            }
            return instance_;
        }
    }

    public List<Enemy> GetEnemyList
    {
        get
        {
            return FindVisibleObjectList(true);
        }
    }

    public void InitEnemyMgr(int size_ = 1)
    {
        maxSize_ = size_;
        if (InitPoolingSystem("Enemy"))
        {
            StartCoroutine(CreateObject());
        }
    }

    /// <summary>
    /// Starts the spawn clock now, so the first spawn waits half a second. It also turns spawning
    /// off until IsRespwan is set true again.
    /// </summary>
    public void ResetEnemy()
    {
        currentRespwanTime = Time.time;
        isRespwan = false;
    }

    /// <summary>
    /// Zeroing the clock lets the next spawn happen at once, as soon as spawning is on.
    /// </summary>
    public void DestoryEnemy()
    {
        EnemyAllDead();
        currentRespwanTime = 0.0F;
    }
    IEnumerator CreateObject()
    {
        int iCnt = 0;
        while (iCnt < maxSize_)
        {
            CreatePoolingObject().InitActor(true);
            yield return null;
            ++iCnt;
        }
    }

    public void ObjectmanagerUpdate()
    {
        if (!isRespwan || null == GameManager.instance_.GetCharacter)
        {
            return;
        }

        List<Enemy> enemyList = GetEnemyList;

        Defines.CheckPointData checkData = GameDataManager.Instance.GetCheckPointData(MapManager.instance_.CurrentCheckPointCnt);

        // For example, if the last spawn was at 10.0 s, nothing spawns before 10.5 s. Even then a
        // spawn happens only if fewer enemies are visible than the checkpoint limit.
        if(currentRespwanTime + respwanTime < Time.time
            && enemyList.Count < checkData.enemyMaxCnt_)
        {
            if(EnemyRespwan(GameManager.instance_.CharacterPosition.localPosition))
            {
                currentRespwanTime = Time.time;
            }
        }

        for (int i = 0; i < enemyList.Count; ++i)
        {
            enemyList[i].ActorUpdate(GameManager.instance_.CharacterPosition);
        }
    }

    /// <summary>
    /// Reuses the enemy returned by the pool lookup, creating one when it returns null. It returns
    /// true in every case, so the spawn clock restarts after each spawn.
    /// </summary>
    bool EnemyRespwan( Vector3 pos_ )
    {
        Enemy newEnemy = FindVisibleObject(false);
        if (null == newEnemy)
        {
            newEnemy = CreatePoolingObject();
        }

        newEnemy.EnemyRespawn(ChooseRandomPoint(pos_), Enemy.ENEMY_TYPE.FOLLOW);
        return true;
    }

    Vector3 ChooseRandomPoint( Vector3 pos_ )
    {
        Vector3 respwanPos = Vector3.zero;
        bool bResult = true;
        do
        {
            // Picks one of four diagonal quadrants with an offset of 25 to 45 units on each axis,
            // so an enemy appears at least 25 units from the player on both X and Z. Random.Range
            // with reversed float bounds still returns a value between them, for example from -45
            // to -25.
            switch (Random.Range(0,4))
            {
                case 0:
                    respwanPos = new Vector3(Random.Range(25f, 45f), 0, Random.Range(25f, 45f));
                    break;
                case 1:
                    respwanPos = new Vector3(Random.Range(-25f, -45f), 0, Random.Range(25f, 45f));
                    break;
                case 2:
                    respwanPos = new Vector3(Random.Range(25f, 45f), 0, Random.Range(-25f, -45f));
                    break;
                case 3:
                    respwanPos = new Vector3(Random.Range(-25f, -45f), 0, Random.Range(-25f, -45f));
                    break;
            }

            // A ray cast downward from 5 units above the candidate point must hit a collider. With
            // no distance given it is unlimited, and the loop keeps drawing new points until one
            // hits.
            bResult = Physics.Raycast(new Vector3(pos_.x + respwanPos.x, pos_.y + 5f, pos_.z + respwanPos.z), Vector3.down * 10);
        }
        while (!bResult);

        return pos_ + respwanPos;
    }

    /// <summary>
    /// Calls Dead on each enemy in the visible list.
    /// </summary>
    public void EnemyAllDead()
    {
        List<Enemy> enemyList = FindVisibleObjectList(true);
        for (int i = 0; i < enemyList.Count; ++i)
        {
            enemyList[i].Dead();
        }
    }
}
