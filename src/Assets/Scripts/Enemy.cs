/*
 * Runs an AI pursuit car. EnemyRespawn resets it: the first call finds the child effects and four
 * wheel colliders, and each call sets HP by type, random torque and chase tolerance, places the
 * car 3 units above the given point and faces it toward the player. ActorUpdate records the vector
 * to the target plus a random x offset and kills the car beyond 70 units. FixedUpdate avoids
 * obstacles with two short raycasts, otherwise steers toward that vector, and drives. Dead clears
 * IsLive at once, but IsRespawn stays true until the object is deactivated one second later.
 */
using UnityEngine;

public class Enemy : Actor 
{
	/// <summary>
	/// In this class only SUICIDE_BOMBING is handled differently (1 HP, no offset). The other two
	/// values behave alike.
	/// </summary>
	public enum ENEMY_TYPE
	{
		FOLLOW,
		FOLLOW_SIDE,
		SUICIDE_BOMBING
	};
	
	[SerializeField]
	private Transform baseTrans_;
	private GameObject deadEffect_;
	private GameObject fireEffect_;
	private GameObject hitEffect_;
	private bool isLive_;
	private bool isRespawn_;
	private float detectAngle_;
	private float detectDistance_;
	private float chaseAngle_;
	/// <summary>
	/// Points from this car to the target plus targetRevision_. ActorUpdate writes it, and
	/// FixedUpdate and OnCollisionStay read it.
	/// </summary>
	private Vector3 targetVector = Vector3.zero;
	private Vector3 targetRevision_ = Vector3.zero;
	
	public bool IsRespawn {
		get {
			return isRespawn_;
		}
	}

	public bool IsLive {
		get {
			return isLive_;
		}
	}

	public void EnemyRespawn (Vector3 _pos, ENEMY_TYPE eType = ENEMY_TYPE.FOLLOW)
	{
		InitActor (true);
		// The lookup runs only while baseTrans_ is unset. The Wheel child is expected to have four
		// children, matching the array size.
		if (baseTrans_ == null) {
			baseTrans_ = transform.GetChild (0);
			deadEffect_ = transform.Find("ExplosionSmall").gameObject;
            fireEffect_ = transform.Find("FX_Smoke").gameObject;
            hitEffect_ = transform.Find("FX_Hit").gameObject;

			GameObject wheel = baseTrans_.Find ("Wheel").gameObject;
			wheelCtrl_ = new WheelCollider[4];
			for (int i = 0; i < wheel.transform.childCount; i++) {
				wheelCtrl_[i] = wheel.transform.GetChild(i).GetComponent<WheelCollider>();
			}

			// Only the rear colliders (2 and 3) get their WheelSkid linked to rigidBody_.
			for (int i = 2; i < wheelCtrl_.Length; i++) {
				wheelCtrl_[i].gameObject.GetComponent<WheelSkid>().SetRigidBody(rigidBody_);	
			}
		}

		if (eType == ENEMY_TYPE.SUICIDE_BOMBING) {
			currentHP_ = 1;
			targetRevision_ = Vector3.zero;
		} else {
			// The aim point is shifted by between -0.5 and 0 units on x.
			targetRevision_ = new Vector3 (Random.Range (-0.5f, 0f), 0, 0);
			currentHP_ = 3f;
		}

		if (modelMatrial_ == null)
		{
			MeshRenderer meshRender = baseTrans_.GetComponent<MeshRenderer>();
			Material model = Material.Instantiate(meshRender.material);
			meshRender.sharedMaterial = model;
			modelMatrial_ = model;
		}

		maxHP_ = currentHP_;
		// These use the int overload of Random.Range, so torque is a whole number from 150 to 189
		// and chaseAngle_ is from 10 to 29 degrees.
		maxMoterTouque = Random.Range (150, 190);
		detectAngle_ = 1.0f;
		detectDistance_ = 10f;
		chaseAngle_ = Random.Range (10, 30);

		baseTrans_.gameObject.SetActive (true);
		deadEffect_.SetActive (false);
		fireEffect_.SetActive (false);
		hitEffect_.SetActive (false);

		isLive_ = isRespawn_ = true;
		transform.localPosition = _pos + new Vector3 (0f, 3f, 0f);
		gameObject.SetActive (true);
		Vector3 dir = GameManager.instance_.CharacterPosition.localPosition - transform.localPosition;
		// The yaw comes from Atan2(x, z). A player directly along +x gives 90°.
		float _y = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler (new Vector3 (0f, _y, 0f));
	}
	
	public override void Dead()
	{
		base.Dead ();
		isLive_ = false;
		deadEffect_.SetActive (true);
		baseTrans_.gameObject.SetActive (false);
		Invoke ("DestroyEnemy", 1f);
	}

	void DestroyEnemy() {
		isRespawn_ = false;
		gameObject.SetActive (false);
	}

	public override void ActorUpdate(Transform _target) {
		if (GameUIManager.instance_.isPause) {
			return;
		}
		
		targetVector = _target.localPosition + targetRevision_ - transform.localPosition;
		// More than 70 units from the aim point counts as lost, and the car dies.
		if (targetVector.magnitude > 70) {
			Dead ();
		}
		base.ActorUpdate ();
		isDead_ = !IsLiveCheck ();
		
		if (isDead_) {
			Dead ();
			return;
		}
	}

	/// <summary>
	/// up × forward is the car's right side. So the result is 1 when the target is to the right, -1
	/// when it is to the left, and 0 when it is straight ahead or behind.
	/// </summary>
	public float ChaseAngle(Vector3 forward, Vector3 targetDirection, Vector3 up) {
		float dot = Vector3.Dot(Vector3.Cross(up, forward), targetDirection);
		if (dot > 0) {
			return 1f;
		} else if (dot < 0) {
			return -1f;
		}
		return 0;
	}

	void FixedUpdate() 
	{
		if (wheelCtrl_.Length == 0)
			return;

		Ray forwardRay = new Ray (transform.position + Vector3.up * 0.2f + transform.right * detectAngle_ * 0.5f + transform.right * detectAngle_ * 0f * Mathf.Sin (Time.time * 50), transform.TransformDirection (Vector3.forward) * detectDistance_);
		Ray backwardRay = new Ray (transform.position + Vector3.up * 0.2f + transform.right * -detectAngle_ * 0.5f - transform.right * detectAngle_ * 0f * Mathf.Sin (Time.time * 50f), transform.TransformDirection (Vector3.forward) * detectDistance_);

		RaycastHit hit;
		// A 1-unit ray from 0.5 units right of centre hits something, so the car steers left. The
		// left-side ray mirrors this. With both clear, the car steers toward the target once it is
		// more than chaseAngle_ off, and otherwise drives straight.
		if (Physics.Raycast (forwardRay, out hit, 1)) {
			SterringAngle(driftAngle_, -1f);
			// Eases the model's yaw toward a value that swings by ±50 around -50 at high
			// frequency, so it shakes while avoiding.
			baseTrans_.localEulerAngles = new Vector3 (0, Mathf.LerpAngle(baseTrans_.localEulerAngles.y, -50 + Mathf.Sin(Time.time * 50f) * 50, Time.deltaTime), 0f);
			
		} else if (Physics.Raycast (backwardRay, out hit, 1)) {
			SterringAngle(driftAngle_, 1f);
			baseTrans_.localEulerAngles = new Vector3 (0, Mathf.LerpAngle(baseTrans_.localEulerAngles.y, 50 + Mathf.Sin(Time.time * 50f) * 50, Time.deltaTime), 0f);
			
		} else if (Vector3.Angle (transform.forward, targetVector) > chaseAngle_) {
			float _dot = ChaseAngle (transform.forward, targetVector, Vector3.up);
			SterringAngle (driftAngle_, _dot);
			baseTrans_.localEulerAngles = new Vector3 (0, Mathf.LerpAngle(baseTrans_.localEulerAngles.y, _dot * driftAngle_ + Mathf.Sin(Time.time * 50f) * 50, Time.deltaTime), 0f);
		} else {
			SterringAngle (0f, 0f);
			
			baseTrans_.localEulerAngles = Vector3.up * Mathf.LerpAngle (baseTrans_.localEulerAngles.y, 0, Time.deltaTime * 5f);
		}

		for (int iWheel = 0; iWheel < wheelCtrl_.Length; iWheel ++)
		{
			// Beyond 20.5 units the car pushes 1.5× torque, for example 170 becomes 255.
			if (targetVector.magnitude > 20.5f) {
				wheelCtrl_[iWheel].motorTorque = maxMoterTouque * 1.5f;
			} else {
				wheelCtrl_[iWheel].motorTorque = maxMoterTouque;
			}
		}
	}

	private void SterringAngle(float _angle, float _moveVec) {
		for (int iWheel = 0; iWheel < 2; iWheel ++)
		{
			wheelCtrl_[iWheel].steerAngle = _angle * _moveVec;
		}
	}

	void OnCollisionStay(Collision collision) {
		if (Vector3.Angle (transform.forward, targetVector) > chaseAngle_) {
			float _dot = ChaseAngle (transform.forward, targetVector, Vector3.up);
			Rotate (_dot * 1.5f);
			baseTrans_.localEulerAngles = new Vector3 (0, Mathf.LerpAngle(baseTrans_.localEulerAngles.y, _dot * driftAngle_ + Mathf.Sin(Time.time * 50f) * 50, Time.deltaTime), 0f);
		} else {
			Rotate (0f);
			baseTrans_.localEulerAngles = Vector3.up * Mathf.LerpAngle (baseTrans_.localEulerAngles.y, 0, Time.deltaTime * 5f);
		}
	}

	void OnTriggerEnter(Collider other) {
		// A bullet takes the player's gun damage. At 1 HP or less the fire effect shows. The hit
		// effect lasts 0.6 s and is not restarted while it is visible.
		if (other.tag.Equals("Bullet")) {
			currentHP_ -=  GameManager.instance_.GetCharacter.GunDamage;
			if (currentHP_ <= 1) {
				fireEffect_.SetActive(true);
			}
			if (!hitEffect_.activeSelf) {
				hitEffect_.SetActive(true);
				Invoke("HitEffectDisable", 0.6f);
			}
		}
	}

	private void HitEffectDisable() {
		hitEffect_.SetActive(false);
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.collider.tag.Equals("Ground") || collision.collider.tag.Equals("Untagged"))
			return;

		// Every contact cuts all torque to 20%. Damage applies at most once, because isNoDamage_
		// is set inside the loop on the first wheel above 500 rpm.
		for (int iWheel = 0; iWheel < wheelCtrl_.Length; iWheel ++)
		{
			wheelCtrl_[iWheel].motorTorque = maxMoterTouque * .2f;
			if (wheelCtrl_[iWheel].rpm > 500 && !isNoDamage_) {
				currentHP_ -= 1;
				currentDamageTime_ = Time.time;
				isNoDamage_ = true;
			}
		}
		CommonCollisionEnter (collision);
	}

	/// <summary>
	/// Returns true if any wheel is above 500 rpm. As a side effect, it also cuts this car's torque
	/// to 20%.
	/// </summary>
	public bool isCrash() {
		bool result = false;
		for (int iWheel = 0; iWheel < wheelCtrl_.Length; iWheel ++)
		{
			wheelCtrl_[iWheel].motorTorque = maxMoterTouque * .2f;
			if (wheelCtrl_[iWheel].rpm > 500) {
				result = true;
			}
		}
		return result;
	}
}
