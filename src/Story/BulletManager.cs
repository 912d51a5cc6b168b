/*
 * Keeps a pool of bullet objects in a persistent, lazily created singleton and fires them at a
 * target. InitBulletMgr sets the pool size. If the pool system starts under the "FX_Bullet" name,
 * it then fills the pool one bullet per frame. BulletFire takes the bullet the pool lookup
 * returns, creating and initializing one when it returns null, then sets its data, rotation and
 * target.
 */
using UnityEngine;
using System.Collections;

public class BulletManager : ObjectPool<Bullet>
{
    private static BulletManager instance_ = null;


    /// <summary>
    /// The first access creates a GameObject carrying the manager and keeps it across scene loads;
    /// later calls return that same instance.
    /// </summary>
    public static BulletManager Instance
    {
        get
        {
            if (instance_ == null)
            {
                GameObject newObject = new GameObject();
                newObject.name = "BulletManager";
                instance_ = newObject.AddComponent<BulletManager>();
                DontDestroyOnLoad(newObject);
            }
            return instance_;
        }
    }


    public void InitBulletMgr(int size_ = 15)
    {
        maxSize_ = size_;
        if (InitPoolingSystem("FX_Bullet"))
        {
            StartCoroutine(CreateObject());
        }
    }


    /// <summary>
    /// Creating one bullet per frame spreads the setup cost over maxSize_ frames instead of a
    /// single one.
    /// </summary>
    IEnumerator CreateObject()
    {
        int iCnt = 0;
        while(iCnt < maxSize_)
        {
            CreatePoolingObject().InitBullet();
            yield return null;
            ++iCnt;
        }
    }

    public void BulletFire(Transform _trans, Transform _target, Defines.WeaponData _bulletData, Defines.GUN_TYPE _eType = Defines.GUN_TYPE.PISTOL)
    {
        float fAngle = 30F;
        // Gives the yaw in degrees from shooter to target on the XZ plane. Atan2(dx, dz) measures
        // from +Z toward +X, which matches a rotation around Y.
        float angle = Mathf.Atan2(_target.localPosition.x - _trans.localPosition.x, 
                                  _target.localPosition.z - _trans.localPosition.z) * Mathf.Rad2Deg;

        if (_eType == Defines.GUN_TYPE.SHOTGUN)
        {
            // Six pellets start half of the 30-degree spread to the left of the aim line and step
            // by a fifth of it each time. That places them at -15, -9, -3, 3, 9 and 15 degrees
            // around the aim.
            angle -= fAngle/2;
            for (int i = 0; i < 6; ++i)
            {
                Bullet newBullet = FindVisibleObject(false);
                if(null == newBullet)
                {
                    newBullet = CreatePoolingObject();
                    newBullet.InitBullet();
                }

                newBullet.SetBulletInfo(_bulletData);
                Quaternion newRot = Quaternion.Euler(0, angle, 0);
                newBullet.transform.localRotation = newRot;
                newBullet.SetTarget(_trans.localPosition);
                angle += fAngle/5;
            }
        }
        else
        {
            Bullet newBullet = FindVisibleObject(false);
            if (null == newBullet)
            {
                newBullet = CreatePoolingObject();
                newBullet.InitBullet();
            }
            newBullet.SetBulletInfo(_bulletData);
            Quaternion newRot = Quaternion.Euler(0, angle, 0);
            newBullet.transform.localRotation = newRot;
            newBullet.SetTarget(_trans.localPosition);
        }
    }
}
