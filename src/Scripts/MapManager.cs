/*
 * Chooses where the single checkpoint object sits. InitMap gathers the children of
 * checkPointParent_ as candidate spots and creates the checkpoint from Resources on first use.
 * SetCheckPoint then moves it to a random candidate other than the current one. Other scripts
 * reach the manager through the static instance_ set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager : MonoBehaviour
{
	public static MapManager instance_ = null;
	[SerializeField]
	Transform checkPointParent_ = null;
	List<Transform> checkPointList_ = new List<Transform>();
	CheckPoint checkPoint_ = null;
	/// <summary>
	/// -1 means no spot has been chosen yet, so no candidate is excluded on the next pick.
	/// </summary>
	int currentCheckPoint_ = -1;
	List<int> randCheckPoint_ = new List<int>();

	bool isFinish_ = false;

	public Transform CheckPointTransform
	{
		get { return checkPoint_.transform; }
	}
	public Vector3 CheckPointPosition
	{
		get { return checkPoint_.transform.position; }
	}
	public bool IsCheckPointActive
	{
		get { return checkPoint_.IsActive; }
	}
	public int CurrentCheckPointCnt
	{
		get { return checkPoint_.GetCheckPointCnt; }
	}

    void Awake()
	{
		instance_ = this;
	}

	void Start()
	{
		
	}

	/// <summary>
	/// Must run before SetCheckPoint. The candidate list is rebuilt on each call, but the
	/// checkpoint object is created only once.
	/// </summary>
	public void InitMap()
	{
		currentCheckPoint_ = -1;
		checkPointList_.Clear();
		for (int i = 0; i < checkPointParent_.childCount; ++i)
		{
			Transform child = checkPointParent_.GetChild(i);
			checkPointList_.Add(child);
		}

		if (checkPoint_ == null)
		{
			GameObject loadObject = Resources.Load(Defines.STATIC_DATA.RESOURCE_PATH + "CheckPoint") as GameObject;
			checkPoint_ = Instantiate(loadObject).GetComponent<CheckPoint>();
			checkPoint_.VisibleCheckPoint(false);
		}
			
		checkPoint_.InitCheckPoint();
	}

	public Vector3 GetCheckPointPosition()
	{
		// Returns Vector3.zero while the checkpoint has no parent.
		if (checkPoint_.transform.parent != null)
		{
			return checkPoint_.transform.position;
		}

		return Vector3.zero;
	}

	public bool SetCheckPoint(bool _reset = false)
	{
		randCheckPoint_.Clear();
		Vector3 charPos = Vector3.zero;

		if (_reset == true)
		{	
			checkPoint_.InitCheckPoint();
			this.isFinish_ = false;
			charPos = GameManager.instance_.CharacterPosition.position;
		}

		for (int i = 0; i < checkPointList_.Count; ++i)
		{
			if (currentCheckPoint_ == i)
				continue;

			// After a reset, only spots within 150 units of the character qualify.
			if (_reset == true)
			{
				Vector3 pos = charPos - checkPointList_[i].position;
				if (pos.magnitude > 150)
					continue;
			}
			randCheckPoint_.Add(i);
		}

		// For example, with 5 candidates and current spot 2, indices 0, 1, 3 and 4 remain and one
		// is drawn at random.
		int rand = Random.Range(0, randCheckPoint_.Count);
		currentCheckPoint_ = randCheckPoint_[rand];

		// 체인지포인트 생성할 위치를 바꾼다.

		Defines.CheckPointData setData = new Defines.CheckPointData();
		setData = GameDataManager.Instance.GetCheckPointData(checkPoint_.GetCheckPointCnt);

		// isFinish_ is passed and then flipped, so successive picks alternate false, true, false;
		// a reset restarts at false.
		checkPoint_.SetCheckPoint(this.isFinish_, checkPointList_[currentCheckPoint_], setData);

		this.isFinish_ = !this.isFinish_;

		return false;
	}
}
