/*
 * Drives the player's car: InitActor sets HP and motor torque from the selected car plus its
 * bought upgrade grades, places the car at a fixed start pose and fills the magazine. Each frame,
 * ActorUpdate reads touch input into moveVector_ and frontMoving_, checks for death, and fires at
 * the nearest live enemy in range, timing shots and reloads with Time.time stamps. FixedUpdate
 * turns moveVector_, frontMoving_ and boost_ into steering and torque on the wheelCtrl_ colliders.
 * Collisions take HP and set isNoDamage_ with currentDamageTime_, so one hit is not counted again
 * while that flag stays set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : Actor 
{
	[SerializeField]
	private Transform baseTrans_;
	[SerializeField]
	private GameObject dustTrail_;
	[SerializeField]
	private GameObject deadEffect_;
	[SerializeField]
	private GameObject hpDownEffect_;
	[SerializeField]
	private ParticleSystem turboEffect_;
	[SerializeField]
	private ParticleSystem crashEffect_;
	[SerializeField]
	private GameObject gunFireEffect_;
	[SerializeField]
	private GameObject MinusHPEffect_;

	private Defines.GUN_TYPE gunType_ = Defines.GUN_TYPE.PISTOL;
	private Enemy targetEnemy;
	/// <summary>
	/// Only x is used: -1 steers left, 1 right, 0 straight. InputProcess writes it, and FixedUpdate
	/// and OnCollisionStay read it.
	/// </summary>
	private Vector3 moveVector_ = Vector3.zero;
	/// <summary>
	/// Time.time of the last shot. Another shot needs weaponData_.interval_ to pass first.
	/// </summary>
	private float intervalTime;
	/// <summary>
	/// Time.time at which the magazine last ran empty, or the start time. The refill waits
	/// weaponData_.reloadTime_ from here.
	/// </summary>
	private float reloadCurrentTime;
	private float interpolation_;
	private bool boost_;
	/// <summary>
	/// Set by BoostStart. PlayerMove ends the boost once boostKeepTime_ seconds have passed since
	/// this time.
	/// </summary>
	private float boostStartTime_;
	private Defines.WeaponData weaponData_;
	private int magazine_;
	/// <summary>
	/// False while two fingers touch the screen. FixedUpdate then makes the torque negative so the
	/// car reverses.
	/// </summary>
	private bool frontMoving_ = true;
	private float boostKeepTime_ = 3;
	private float currentTouque_;

	/// <summary>
	/// Values returned by PlayEffect and passed back to IsPlaying, so each looping sound is started
	/// again only after its last play has ended.
	/// </summary>
	private string sirenString = string.Empty;
	private string heliString = string.Empty;

	public bool IsDead {
		get {
			return isDead_;
		}
	}

	public float GunDamage {
		get {
			return weaponData_.damage_;
		}
	}

	void Awake() {
		// The trail stays hidden until InitActor turns it on.
		dustTrail_.SetActive (false);
	}
	
	public override void InitActor(bool _isEnemy = false)
	{
		// The player always passes false, whatever _isEnemy holds.
		base.InitActor (false);

		// The material is cloned only on the first call and assigned as shared, so later edits
		// through modelMatrial_ reach only this renderer.
		if (modelMatrial_ == null)
		{
			MeshRenderer meshRender = baseTrans_.GetComponent<MeshRenderer>();
			Material model = Material.Instantiate(meshRender.material);
			meshRender.sharedMaterial = model;
			modelMatrial_ = model;
		}
		frontMoving_ = true;
		deadEffect_.SetActive (false);
		hpDownEffect_.SetActive (false);
		gameObject.SetActive (true);
		baseTrans_.gameObject.SetActive (true);
		damageKeepTime_ = 2f;

		Defines.CarData playerCarData = GameDataManager.Instance.GetSelectCarData ();
		gunType_ = playerCarData.gunType_;
		weaponData_ = GameDataManager.Instance.GetWeaponData (gunType_);
		float hp = 0f;
		// The bonus is the sum of the first grade upgrade entries. For example, grade 2 with hp_
		// values 10 and 15 gives carHP_ + 25. The list needs at least grade entries.
		List<Defines.UpgradeValue> upgradeValue = GameDataManager.Instance.GetUpgradeValue (GameDataManager.Instance.SelectCar);

		int grade = GameDataManager.Instance.GetPlayerData.hpGradeList_[GameDataManager.Instance.SelectCar];
		if (grade > 0) {
			for (int i = 0; i < grade; i++) {
				hp += upgradeValue[i].hp_;
			}
		}
		currentHP_ = maxHP_ = playerCarData.carHP_ + hp;
		
		interpolation_ = playerCarData.prefabObj_.transform.GetChild(0).localRotation.eulerAngles.y;
		float speed = 0f;
		grade = GameDataManager.Instance.GetPlayerData.speedGradeList_[GameDataManager.Instance.SelectCar];
		if (grade > 0) {
			for (int i = 0; i < grade; i++) {
				speed += upgradeValue [i].speed_;
			}
		}
		// Speed upgrades are summed the same way, and the result sets both the torque cap and the
		// current torque.
		maxMoterTouque = currentTouque_ = playerCarData.speed_ + speed;
		
		moveVector_ = Vector3.zero;
		reloadCurrentTime = Time.time;
		dustTrail_.SetActive (true);
		transform.localPosition = new Vector3(187, 4f, -70);
		transform.localRotation = Quaternion.Euler (0f, -30f, 0f);
		magazine_ = weaponData_.magazineBullet_;
	}

	public void CurrentHPMax() {
		if (currentHP_ < maxHP_) {
			currentHP_ += 1f;
		}
		if (currentHP_/maxHP_* 100 > 50f) {
			hpDownEffect_.SetActive (false);
		}
	}

	/// <summary>
	/// The siren and helicopter loops are handled before the pause check, so they can start even
	/// while paused. They start only once EnemyManager.IsRespwan is true and the player's bgm_
	/// setting is on.
	/// </summary>
	public override void ActorUpdate() 
	{
		if (!SoundManager.s_Inst.IsPlaying (sirenString) && EnemyManager.Instance.IsRespwan && GameDataManager.Instance.GetPlayerData.bgm_) {
			sirenString = SoundManager.s_Inst.PlayEffect (transform.position, "Sounds/" + Defines.STATIC_DATA.SOUND_POLICE_SILEN);
		}
		if (!SoundManager.s_Inst.IsPlaying (heliString) && EnemyManager.Instance.IsRespwan && GameDataManager.Instance.GetPlayerData.bgm_) {
			heliString = SoundManager.s_Inst.PlayEffect (transform.position, "Sounds/Cops_Helicopter");
		}
		if (GameUIManager.instance_.isPause) {
			return;
		}
		base.ActorUpdate ();
		isDead_ = !IsLiveCheck ();

		if (isDead_) {
			// On death, the car plays its death effects and GameManager shows the result. Input
			// and firing are skipped.
			Dead ();
			GameManager.instance_.Result ();
			return;
		}
		
		InputProcess ();
		UpdateHpEffect ();
		
		// Searching and firing alternate between frames. A frame without a target searches, and
		// the next frame fires if it can and then clears targetEnemy, so the nearest enemy is
		// picked again every other frame.
		if (targetEnemy == null) {
			targetEnemy = EnemySurveillance ();
		} else {
			// A refill needs both an empty magazine and reloadTime_ elapsed since the last round
			// was fired. For example, with reloadTime_ 2 and the magazine emptied at t=10, the
			// refill comes on the first update after t=12.
			if ((Time.time - reloadCurrentTime) > weaponData_.reloadTime_ && magazine_ == 0) {
				magazine_ = weaponData_.magazineBullet_;
				reloadCurrentTime = Time.time;
			}

			if (Time.time - intervalTime > weaponData_.interval_ && targetEnemy.IsLive && magazine_ > 0) {
				if (GameDataManager.Instance.GetPlayerData.sfx_)
					SoundManager.s_Inst.PlayEffect (transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_GUN_SHOT);
				BulletManager.Instance.BulletFire (transform, targetEnemy.transform, weaponData_, gunType_);
				gunFireEffect_.SetActive (true);
				// The muzzle flash is switched off 0.2 s later by an Invoke of DisableGunFire by
				// name.
				Invoke ("DisableGunFire", 0.2f);
				intervalTime = Time.time;
				magazine_--;

				if (magazine_ == 0) {
					if (GameDataManager.Instance.GetPlayerData.sfx_) {
						SoundManager.s_Inst.PlayEffect (transform.position, "Sounds/Reload");
					}
					// This stamp starts the reload timer checked above.
					reloadCurrentTime = Time.time;
				}
			}
			targetEnemy = null;
		}
	}

	private void DisableGunFire() {
		gunFireEffect_.SetActive(false);
	}

	/// <summary>
	/// Among enemies that are both respawned and live, returns the one nearest by localPosition
	/// within weaponData_.range_, or null if there is none. On equal distance the earlier list
	/// entry wins, because the test is strict.
	/// </summary>
	private Enemy EnemySurveillance ()
	{
		List<Enemy> enemyList = EnemyManager.Instance.GetEnemyList.FindAll(c => {
			bool a = true;
			return (c.IsRespawn && c.IsLive == a);
		});
				
		Enemy resultEnemy = null;
		for (int i = 0; i < enemyList.Count; i++) {
			float distance = (enemyList[i].transform.localPosition - transform.localPosition).magnitude;
			
			if (distance > weaponData_.range_)
				continue;
			
			if (resultEnemy != null) {
				float resultDistance = (resultEnemy.transform.localPosition - transform.localPosition).magnitude;
				if (distance < resultDistance) {
					resultEnemy = enemyList [i];
				}
			} else {
				resultEnemy = enemyList[i];
			}
		}
		return resultEnemy;
	}

	/// <summary>
	/// While boosting, torque is held at 400. After boostKeepTime_ seconds (3 by default), the
	/// turbo effect is hidden and torque goes back to maxMoterTouque.
	/// </summary>
	void PlayerMove() {
		if (boost_) {
			currentTouque_ = 400;
			if (Time.time - boostStartTime_ > boostKeepTime_) {
				turboEffect_.gameObject.SetActive (false);
				boost_ = false;
				currentTouque_ = maxMoterTouque;
			}
		}
	}

	void FixedUpdate() 
	{
		if (wheelCtrl_.Length == 0)
			return;

		PlayerMove ();

		// Pushes along the car's own down axis with a force of 100 times its speed, for example
		// 2000 at 20 units per second.
		wheelCtrl_[0].attachedRigidbody.AddForce(-transform.up * 100f * wheelCtrl_[0].attachedRigidbody.velocity.magnitude);
		
		if (moveVector_.x != 0)
		{
			// Only colliders 0 and 1 steer. The angle is driftAngle_ times moveVector_.x,
			// quartered while boosting: driftAngle_ 40 gives ±10.
			for (int iWheel = 0; iWheel < 2; iWheel++) {
				float angle = driftAngle_;

				if (boost_) {
					angle /= 4f;
				}
				wheelCtrl_[iWheel].steerAngle = angle * moveVector_.x;
			}
		}
		else 
		{
			// Resets the steer angle on four colliders, so at least four are expected.
			for (int iWheel = 0; iWheel < 4; iWheel++)
				wheelCtrl_[iWheel].steerAngle = 0;
		}

		if ( moveVector_.x != 0 )
		{
			// When turning, a wheel above 500 rpm gets 75% torque if it is a front wheel (index 0
			// or 1) and none otherwise. Slower wheels get full torque. Reversing negates this, and
			// a forward boost overrides it with 400. currentTouque_ is rewritten per wheel, so
			// afterwards it holds the last wheel's value.
			for (int iWheel = 0; iWheel < wheelCtrl_.Length; iWheel ++)
			{
				if (wheelCtrl_ [iWheel].rpm > 500) {
					if (iWheel <= 1) {
						currentTouque_ = maxMoterTouque * 0.75f;
					} else {
						currentTouque_ = 0f;
					}
				} else {
					currentTouque_ = maxMoterTouque;
				}
				
				if (!frontMoving_) {
					currentTouque_ *= -1f;
				}
				wheelCtrl_ [iWheel].motorTorque = boost_ && frontMoving_ ? 400 : currentTouque_;
			}
		}
		else 
		{
			for (int iWheel = 0; iWheel < wheelCtrl_.Length; iWheel ++)
			{
				// When straight, a wheel below 500 rpm gets 6× torque, for example 200 becomes
				// 1200. In reverse, torque is -6× while the wheel still spins forward and -1×
				// after that. brakeTorque is cleared only when driving forward.
				if (wheelCtrl_ [iWheel].rpm < 500) {
					currentTouque_ = maxMoterTouque * 6f;
				} else {
					currentTouque_ = maxMoterTouque;
				}

				if (!frontMoving_) {
					if (wheelCtrl_ [iWheel].rpm > 0f) {
						currentTouque_ = maxMoterTouque * -6f;
					} else {
						currentTouque_ = maxMoterTouque * -1f;
					}
				} else {
					wheelCtrl_ [iWheel].brakeTorque = 0f;
				}
				wheelCtrl_ [iWheel].motorTorque = boost_ && frontMoving_ ? 400 : currentTouque_;
			}
		}
	}

	public void BoostStart() {
		// Calling again during a boost restarts the timer, which lengthens the boost.
		boostStartTime_ = Time.time;
		boost_ = true;
		if (!turboEffect_.gameObject.activeSelf) {
			turboEffect_.gameObject.SetActive(true);
		}
	}

	void OnCollisionStay(Collision collision) {
		// Keeps turning the car by 1.5 × the steering input while it touches something.
		Rotate (moveVector_.x * 1.5f);
	}

	void OnCollisionEnter(Collision collision) {
		// Ground and untagged contacts cause no damage or effects.
		if (collision.collider.tag.Equals (Defines.STATIC_DATA.OBJECT_TAG_GROUND) || collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_UNTAGGED))
			return;
		CommonCollisionEnter (collision);
		// Hitting an enemy costs 1 HP only if that enemy's isCrash reports a wheel above 500 rpm.
		// isCrash also cuts that enemy's torque to 20%.
		if (collision.collider.tag.Equals(Defines.STATIC_DATA.OBJECT_TAG_ENEMY)) {
			if (collision.gameObject.GetComponent<Enemy>().isCrash() && !isNoDamage_)
			{
				currentHP_ -= 1f;
				HPEffect();
				currentDamageTime_ = Time.time;
				isNoDamage_ = true;
			}
		} else {
			// Any other tagged obstacle costs 1 HP only when wheel 0 is above 500 rpm.
			if (wheelCtrl_[0].rpm > 500) {
				if (!isNoDamage_) {
					currentHP_ -= 1f;
					HPEffect();
					currentDamageTime_ = Time.time;
				}
				isNoDamage_ = true;
			}
		}
		// The first crash activates the particle object, and later crashes replay it.
		if (!crashEffect_.gameObject.activeSelf) {
			crashEffect_.gameObject.SetActive(true);
		} else {
			crashEffect_.Play();
		}
		// Shows the low-HP effect once HP falls below half of max, for example 4 of 10.
		if (!hpDownEffect_.activeSelf && currentHP_ / maxHP_ * 100f < 50) {
			hpDownEffect_.SetActive(true);
		}
	}


	/// <summary>
	/// Sets the effect's local yaw to the negative of the car's yaw (car at 30° gives -30°) and
	/// shows it. UpdateHpEffect repeats this rotation every frame.
	/// </summary>
	private void HPEffect() {
		float _y = transform.localRotation.eulerAngles.y;
		MinusHPEffect_.transform.localRotation = Quaternion.Euler (0f, _y * (-1), 0f);
		MinusHPEffect_.SetActive (true);
	}

	private void UpdateHpEffect() {
		float _y = transform.localRotation.eulerAngles.y;
		MinusHPEffect_.transform.localRotation = Quaternion.Euler (0f, _y * (-1), 0f);
	}

	public override void Dead ()
	{
		if (GameDataManager.Instance.GetPlayerData.sfx_) {
			SoundManager.s_Inst.PlayEffect (transform.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_CAR_CRASH);
		}
		base.Dead ();
		baseTrans_.gameObject.SetActive (false);
		deadEffect_.SetActive (true);
	}

	/// <summary>
	/// A UI button press cancels steering. With one touch, the car drives forward toward the
	/// touched screen half. With two touches, it reverses and steers by the vertical gap between
	/// the fingers: y 400 against 300 gives 100 &gt; 50, so x=1. With three or more touches,
	/// steering is left unchanged.
	/// </summary>
	private void InputProcess()
	{
		if (GameUIManager.instance_.clickButton_) {
			moveVector_.x = 0;
			return;
		}
		
		if (Input.touchCount > 0) {
			
			Touch touch = Input.GetTouch (0);
			
			if (Input.touchCount == 2) {
				Touch touch2 = Input.GetTouch (1);
				float y_pos = touch.position.y - touch2.position.y;

				frontMoving_ = false;
					
				moveVector_.x = 0;
				if (y_pos > 50.0f) {
					moveVector_.x = 1f;
				} else if (y_pos < -50.0f) {
					moveVector_.x = -1f;
				}
			} else {
				if (Input.touchCount == 1) {
					frontMoving_ = true;

					if (touch.position.x - Screen.width / 2 > 0)
						moveVector_.x = 1f;
					else
						moveVector_.x = -1f;
				}
			}
		} else {
			frontMoving_ = true;
			moveVector_.x = 0f;
		}
	}
}
