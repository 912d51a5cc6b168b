/*
 * Base class for vehicle actors. InitActor resets physics and state. ActorUpdate is called each
 * tick to drive the rim flash, flip recovery and the end of invulnerability, and Dead freezes the
 * rigidbody. Subclasses use IsLiveCheck to detect death by HP or by falling. They use
 * CommonCollisionEnter to swap a hit prop for a pooled break effect from the GameManager lists,
 * and a coroutine restores the prop later. isNoDamage_ and currentDamageTime_ are shared by the
 * update, the flash and any code that sets them.
 */
using UnityEngine;
using System.Collections;

public class Actor : MonoBehaviour 
{
    protected float currentHP_;
    protected float maxHP_;
    protected float maxSpeed_;
    protected float currentRotation_;
    protected float driftAngle_;
	protected bool isNoDamage_;
	protected float currentDamageTime_;
	/// <summary>
	/// Seconds that invulnerability lasts, measured from currentDamageTime_ against Time.time in
	/// ActorUpdate.
	/// </summary>
	protected float damageKeepTime_ = 2.7f;
	protected bool isDead_;
	protected float maxMoterTouque = 150;

	[SerializeField]
    protected Rigidbody rigidBody_;
	[SerializeField]
	protected WheelCollider[] wheelCtrl_;
	/// <summary>
	/// Read only by CrashState; while it is null the rim flash is skipped entirely.
	/// </summary>
	protected Material modelMatrial_;

    public float CurrentHP
    {
        get { return currentHP_; }
    }
    public float MaxHP
    {
        get { return maxHP_; }
    }
	/// <summary>
	/// Direction of the rim pulse: true means _RimPower is falling.
	/// </summary>
	bool reverseColor_ = false;

	bool isEmeny_;
	/// <summary>
	/// Call before the first ActorUpdate. If rigidBody_ was not assigned in the inspector, it falls
	/// back to the Rigidbody on this object.
	/// </summary>
	public virtual void InitActor(bool _isEmeny = false)
    {
		isEmeny_ = _isEmeny;
        
		if (rigidBody_ == null)
		{
			rigidBody_ = GetComponent<Rigidbody>();
		}
        maxSpeed_ = Defines.STATIC_DATA.moveSpeed_;
        currentRotation_ = 0;
        driftAngle_ = 15;
        isNoDamage_ = false;
        currentDamageTime_ = 0;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        isDead_ = false;

        rigidBody_.useGravity = true;
        rigidBody_.constraints = RigidbodyConstraints.None;
		// A lowered centre of mass makes the body harder to tip over.
		rigidBody_.centerOfMass = new Vector3(0.0f, -0.2f, 0.0f);

		// Runs once here so _RimPower is reset to 0, since isNoDamage_ was just cleared.
		CrashState();
    }

    /// <summary>
    /// Disabling gravity and freezing all constraints holds the body in place; InitActor undoes
    /// both.
    /// </summary>
    public virtual void Dead()
    {
        isDead_ = true;        
		rigidBody_.useGravity = false;
		rigidBody_.constraints = RigidbodyConstraints.FreezeAll;
    }

	public virtual void ActorUpdate()
	{
		CrashState();

		// Upside-down check, where up.y is near -1. Each call turns 25% of the way back to upright
		// and lifts the actor 0.5 units, so recovery takes several ticks.
		if (transform.up.y <= -0.95f)
		{
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(Vector3.zero), 0.25f);
			transform.localPosition += new Vector3(0, 0.5f, 0);
		}

		if (isNoDamage_ && Time.time - currentDamageTime_ >= damageKeepTime_)
		{
			isNoDamage_ = false;
		}
	}

	/// <summary>
	/// This overload skips the flip recovery and does not use _target here.
	/// </summary>
	public virtual void ActorUpdate(Transform _target)
	{
		CrashState();

		if (isNoDamage_ && Time.time - currentDamageTime_ >= damageKeepTime_)
        {
            isNoDamage_ = false;
        }
	}
      
	/// <summary>
	/// While invulnerable, steps _RimPower by 0.1 per call between about 0 and 1. For example, 0.95
	/// rises to 1.05, then the next call sees a value of 1 or more, reverses and drops back to
	/// 0.95. Otherwise the value is pinned at 0.
	/// </summary>
	protected void CrashState()
    {
		if (modelMatrial_ == null)
			return;
        
        if (isNoDamage_)
        {
			float val = modelMatrial_.GetFloat("_RimPower");
			if (val >= 1f)
			{
				reverseColor_ = true;
			}
			else if (val <= 0)
			{
				reverseColor_ = false;
			}

			if (reverseColor_)
			{
				val -= 0.1f;
			}
			else
			{
				val += 0.1f;
			}

			modelMatrial_.SetFloat("_RimPower", val);
        }
        else
        {			
			modelMatrial_.SetFloat("_RimPower", 0);
        }
	}
    
	/// <summary>
	/// Returns false when HP is at or below zero or the actor has fallen below y -20. For non-enemy
	/// actors it also logs which cause applied, with HP checked first.
	/// </summary>
	protected bool IsLiveCheck()
    {
		if (currentHP_ <= 0 || transform.position.y < -20)
        {

			if(!isEmeny_)
			{
				if (currentHP_ <= 0)
				{
					TORREREN_AppHelper.Instance.FB_LogEvent("Reason_for_Death", "Death", "HP");
				}
				else
				{
					TORREREN_AppHelper.Instance.FB_LogEvent("Reason_for_Death", "Death", "Drop");
				}
					
			}
			return false;
        }
      
        return true;
	}
       
    protected void Rotate(float roate)
    {
		Vector3 vecRotate = Vector3.up * roate;
        transform.Rotate(vecRotate);

        if (transform.localRotation.y > 360)
        {
			transform.Rotate(transform.localRotation.x, transform.localRotation.y - 360, transform.localRotation.z);
        }
    }

    protected void Translate(Vector3 _pos)
    {
        transform.Translate(_pos);
    } 

    /// <summary>
    /// The collider tag picks which pooled break-effect list to draw from, and the first inactive
    /// effect is used. Returns false when no tag matches or every effect in that list is active,
    /// leaving the hit object untouched.
    /// </summary>
    protected bool CommonCollisionEnter(Collision collision)
    {
		GameObject changeObject = null;
		if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_PALMTREE))
		{
			changeObject = GameManager.instance_.treeDestroyEffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}
		else if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_NORMALTREE))
		{
			changeObject = GameManager.instance_.treeDestroy02EffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}
		else if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_CACTUS_01))
		{
			changeObject = GameManager.instance_.cactus01DestroyEffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}
		else if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_CACTUS_02))
		{
			changeObject = GameManager.instance_.cactus02DestroyEffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}
		else if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_FLOWERPOT_A))
		{
			changeObject = GameManager.instance_.flowerPot01DestroyEffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}
		else if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_FLOWERPOT_B))
		{
			changeObject = GameManager.instance_.flowerPot02DestroyEffectList_.Find(delegate (GameObject c) {
				return c.gameObject.activeSelf == false;
			});
		}

		if (changeObject != null)
		{
			changeObject.transform.localPosition = collision.transform.position;
			changeObject.SetActive(true);
			// The hit prop is hidden rather than destroyed, so TreeVisible can bring it back.
			collision.gameObject.SetActive(false);

			Defines.OBJECT_VALUE value = new Defines.OBJECT_VALUE();
			value.Effect_ = changeObject;
			value.Collision_ = collision.gameObject;
			StartCoroutine(TreeVisible(value));
			return true;
		}
		return false;
    }

	/// <summary>
	/// The effect is hidden after 2 seconds and the prop reappears 10 seconds later, 12 seconds
	/// after the hit in total.
	/// </summary>
	IEnumerator TreeVisible(Defines.OBJECT_VALUE _gameObject)
	{
		yield return new WaitForSeconds(2.0f);
		_gameObject.Effect_.SetActive(false);
		yield return new WaitForSeconds(10.0f);
		_gameObject.Collision_.SetActive(true);
	}
}
