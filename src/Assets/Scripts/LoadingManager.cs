/*
 * Persistent loading overlay that starts hidden, survives scene loads, and is shown by Loading and
 * hidden by LoadEnd.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
    public static LoadingManager instance_ = null;
	public bool	loading = false;

	void Awake()
	{
		instance_ = this;
		gameObject.SetActive(false);
		DontDestroyOnLoad(this);
	}

	public void Loading()
	{
		loading = true;
		gameObject.SetActive(loading);
	}

	public void LoadEnd()
	{
		loading = false;
		gameObject.SetActive(loading);
	}
}
