/*
 * Places a checkpoint marker on a given transform. A pickup point shows a human group (made once
 * from the HumanPackage prefab) and a spinning dollar mark in green, while a finish point hides
 * them, turns red and shows its reward. Arrival counts when the player enters the trigger or when
 * every child of the group has been deactivated. The first pickup starts enemy respawns, stamps
 * the play time and switches the music. DelayCheckPoint then counts finished deliveries, waits one
 * second and asks MapManager to set the next checkpoint.
 */
using UnityEngine;
using System.Collections;

public class CheckPoint : MonoBehaviour {

	[SerializeField]
	private GameObject dollarMark_;
	[SerializeField]
	private GameObject arrivalEffect_;
	[SerializeField]
	private GameObject missionCompleteEffect_;
	
	private GameObject sourcehumanPackage_;
	private MeshRenderer meshRenderer_;
	private GameObject humanPac_;
	private bool isActive_;
	/// <summary>
	/// Number of completed deliveries. It rises only when arriving with the human group hidden, and
	/// InitCheckPoint resets it.
	/// </summary>
	private int checkPointCnt_;
	
	public bool IsActive {
		get {
			return isActive_;
		}
	}
	
	public int GetCheckPointCnt {
		get {
			return checkPointCnt_;
		}
	}
	
	public void InitCheckPoint()
	{
		checkPointCnt_ = 0;
	}
	
	public void SetCheckPoint(bool _isFinish, Transform _trans, Defines.CheckPointData _cData)
	{
		// The group and meshRenderer_ are set up on the first call only and reused after that.
		if (humanPac_ == null) {
			sourcehumanPackage_ = Resources.Load("Prefab/HumanPackage") as GameObject;
			humanPac_ = GameObject.Instantiate(sourcehumanPackage_) as GameObject;
			humanPac_.transform.localPosition = Vector3.zero;
			humanPac_.transform.localRotation = Quaternion.Euler (Vector3.zero);
			humanPac_.SetActive(false);
			meshRenderer_ = GetComponent<MeshRenderer> ();
		}

		transform.parent = _trans;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler (new Vector3(90f, 0f, 0f));

		if (!_isFinish) {
			GameUIManager.instance_.SetRewardText (0);
			// Reparents the humans under this marker and reactivates every child, so the all-gone
			// check in Update starts fresh.
			humanPac_.transform.parent = transform;
			humanPac_.transform.localPosition = Vector3.zero;
			humanPac_.SetActive (true);
			for (int i = 0; i < humanPac_.transform.childCount; i++) {
				humanPac_.transform.GetChild(i).gameObject.SetActive(true);
			}
			// Colours the shared material, so any renderer using the same material changes too.
			meshRenderer_.sharedMaterial.color = Color.green;
			dollarMark_.SetActive (true);
		} else {
			GameUIManager.instance_.SetRewardText (_cData.minReward_);
			humanPac_.gameObject.SetActive (false);
			dollarMark_.SetActive (false);
			meshRenderer_.sharedMaterial.color = Color.red;
		}
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}
		isActive_ = true;

		// Shows the renderer again after DelayCheckPoint hid it.
		meshRenderer_.enabled = true;
		arrivalEffect_.SetActive (false);
		missionCompleteEffect_.SetActive (false);
	}
	
	public void VisibleCheckPoint(bool _isVisible)
	{
		gameObject.SetActive (_isVisible);
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag.Equals("Player") && isActive_) {
			// Clearing isActive_ first makes a single arrival start only one coroutine.
			isActive_ = false;
			if (checkPointCnt_ == 0 && humanPac_.activeSelf) {
				EnemyManager.Instance.IsRespwan = true;
				GameManager.instance_.GamePlayTime = Time.time;
				SoundBGMChange();
			}
			StartCoroutine(DelayCheckPoint());
		}
	}

	private IEnumerator DelayCheckPoint() {
		meshRenderer_.enabled = false;
		dollarMark_.SetActive (false);
		if (GameDataManager.Instance.GetPlayerData.sfx_) {
			// A hidden human group means this is a finish point.
			if (!humanPac_.activeSelf) {
				SoundManager.s_Inst.PlayEffect (GameManager.instance_.CharacterPosition.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_MISSION_COMPLETE);
			} else {
				SoundManager.s_Inst.PlayEffect (GameManager.instance_.CharacterPosition.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_MISSION_START);
			}
		}
		
		if (!humanPac_.activeSelf) {
			missionCompleteEffect_.SetActive(true);
			TORREREN_AppHelper.Instance.FB_LogEvent ( "Mission_Success");
			checkPointCnt_ ++;
			GameManager.instance_.CharacterHPMax();
		} else {
			arrivalEffect_.SetActive(true);
		}
		yield return new WaitForSeconds(1f);
		// After one second, MapManager places the next checkpoint.
		MapManager.instance_.SetCheckPoint (false);
	}

	void Update() {
		if (dollarMark_.activeSelf) {
			dollarMark_.transform.Rotate(new Vector3(0f, 0f, 45f * Time.deltaTime));
			// The mark spins at 45° per second and bobs in z between -3.5 and -2.5.
			dollarMark_.transform.localPosition = new Vector3(0f, 0f, -3f + Mathf.Cos(Time.time * 2f) / 2);
		}

		if (isActive_ && humanPac_.gameObject.activeSelf) {

			bool isAliveHuman = false;
			for (int i = 0; i < humanPac_.transform.childCount; i++) {
				if (humanPac_.transform.GetChild(i).gameObject.activeSelf) {
					isAliveHuman = true;
				}
			}

			if (!isAliveHuman) {
				isActive_ = false;
				if (checkPointCnt_ == 0) {
					EnemyManager.Instance.IsRespwan = true;
					GameManager.instance_.GamePlayTime = Time.time;
					SoundBGMChange();
				}
				StartCoroutine(DelayCheckPoint());
			}
		}
	}

	private void SoundBGMChange() {
		SoundManager.s_Inst.StopBGM ();
		if (GameDataManager.Instance.GetPlayerData.bgm_) {
			SoundManager.s_Inst.PlayBGM ("Sounds/" + Defines.STATIC_DATA.SOUND_ESCAPER, true);	
		}
		// The radio effect follows the music change 2 s later through an Invoke by name.
		Invoke ("PoliceRadio", 2f);
	}

	private void PoliceRadio() {
		if (GameDataManager.Instance.GetPlayerData.sfx_) {
			SoundManager.s_Inst.PlayEffect (GameManager.instance_.CharacterPosition.localPosition, "Sounds/" + Defines.STATIC_DATA.SOUND_POLICE_RATIO);
		}
	}
}
