/*
 * Pooled projectile. SetTarget activates it at a start point. Update then moves it forward each
 * frame and deactivates it once it passes its range or touches an Enemy trigger. SetBulletInfo
 * copies speed, range and damage from weapon data.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
    bool isUse_ = false;
    float bulletSpeed_ = 1.0f;
    float range_ = 0;
    float damage_ = 0;
    /// <summary>
    /// Holds the spawn position; range is measured from this point.
    /// </summary>
    Vector3 target_ = Vector3.zero;

    public bool IsUse
    {
        get { return isUse_; }
    }

    public float Damage
    {
        get { return damage_; }
    }

    void Update () {
	    if(isUse_)
        {
            // The step is applied per frame and is not scaled by elapsed time.
            transform.Translate(Vector3.forward * bulletSpeed_);

            Vector3 correctionPos = transform.localPosition;
            // Height is pinned 0.5 above the spawn height, and that offset counts toward the range
            // distance. For example, with range 10 the bullet expires once it is about 9.99 units
            // away horizontally.
            correctionPos.y = target_.y + 0.5f;
            transform.localPosition = correctionPos;
		    if ((target_ - transform.localPosition).magnitude >= range_)
		    {
			    DestroyBullet();
            }
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag.Equals("Enemy"))
        {
            DestroyBullet();
        }
    }

    public void InitBullet()
    {
        isUse_ = false;
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void DestroyBullet()
    {
        isUse_ = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 수치값들 
    /// </summary>
    public void SetBulletInfo(Defines.WeaponData _data)
    {
        bulletSpeed_ = _data.speed_;
        range_ = _data.range_;
        damage_ = _data.damage_;
    }

    public void SetTarget(Vector3 _startPos)
    {
        isUse_ = true;
        target_ = transform.localPosition = _startPos;
        gameObject.SetActive(true);
    }
}
