/*
 * Places a figure at a random offset within ±1 on x and z. Once the player comes within 15 units
 * of the parent, it triggers Run and steps 0.28 units per frame toward the player, facing them,
 * and deactivates itself within 1 unit. OnEnable restores the start state, so reactivation replays
 * this.
 */
using UnityEngine;

public class Human : MonoBehaviour {

	[SerializeField]
	private Animator animator_;
	private bool bFollow_ = false;
	private Vector3 startPos_ = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		startPos_ = new Vector3 (Random.Range (-1f, 1f), 0, Random.Range (-1f, 1f));
		transform.localPosition = startPos_;
	}
	
	// Update is called once per frame
	void Update () {
		if (!bFollow_ && IsDistanceCheck(GameManager.instance_.CharacterPosition.localPosition, transform.parent.position, 15f)) {
			bFollow_ = true;
			animator_.SetTrigger("Run");
		}
		if (bFollow_) {
			Vector3 followVec = GameManager.instance_.CharacterPosition.localPosition - transform.position; 
			transform.localPosition += followVec.normalized * 0.28f;

			float _y = Mathf.Atan2(followVec.x, followVec.z) * Mathf.Rad2Deg;
			transform.localRotation = Quaternion.Euler (new Vector3 (0f, _y, 0f));

			if (followVec.magnitude < 1f) {
				gameObject.SetActive(false);
			}
		}
	}

	void OnEnable() {
		bFollow_ = false;
		transform.localPosition = startPos_;
	}

	private bool IsDistanceCheck(Vector3 _target, Vector3 _pos, float _dis) {
		if ((_target - _pos).magnitude < _dis) {
			return true;
		} else {
			return false;
		}
	}
}
