/*
 * Plays music on one AudioSource and effects on a pool of AudioSources, all on one object that
 * s_Inst creates on first use and keeps across scene loads. Each clip is loaded once per path and
 * cached. An effect takes the first idle source, or a new one, so the pool grows to the most
 * effects ever playing at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	private static SoundManager instance_ = null;

	private Dictionary<string, AudioClip> clipList_ = new Dictionary<string, AudioClip>();
	private List<AudioSource> effectSourceList_ = new List<AudioSource>();
	private List<string> effectKeyList_ = new List<string>();
	private AudioSource bgmSource_ = null;
	private int playCnt_ = 0;

	public static SoundManager s_Inst
	{
		get
		{
			if (instance_ == null)
			{
				GameObject newObject = new GameObject();
				newObject.name = "SoundManager";
				instance_ = newObject.AddComponent<SoundManager>();
				instance_.bgmSource_ = newObject.AddComponent<AudioSource>();
				DontDestroyOnLoad(newObject);
			}
			return instance_;
		}
	}

	public void AddClip(string _path)
	{
		if (!clipList_.ContainsKey(_path))
		{
			// A failed Resources.Load is cached too, as null, and is not tried again.
			clipList_.Add(_path, Resources.Load<AudioClip>(_path));
		}
	}

	// 비어있는 AudioSource로 재생하고, IsPlaying으로 확인할 키를 돌려준다.
	public string PlayEffect(Vector3 _pos, string _path)
	{
		AddClip(_path);

		int idx = effectSourceList_.FindIndex(delegate (AudioSource s) { return !s.isPlaying; });
		if (idx < 0)
		{
			effectSourceList_.Add(gameObject.AddComponent<AudioSource>());
			effectKeyList_.Add(string.Empty);
			idx = effectSourceList_.Count - 1;
		}

		// playCnt_ rises on every play, so keys never repeat. Two Gun_Shot plays give Gun_Shot#1
		// and Gun_Shot#2, and IsPlaying on an old key turns false once its source takes a new one.
		effectKeyList_[idx] = string.Format("{0}#{1}", _path, ++playCnt_);
		effectSourceList_[idx].clip = clipList_[_path];
		effectSourceList_[idx].loop = false;
		effectSourceList_[idx].Play();
		return effectKeyList_[idx];
	}

	public bool IsPlaying(string _key)
	{
		int idx = effectKeyList_.IndexOf(_key);
		return idx >= 0 && effectSourceList_[idx].isPlaying;
	}

	public void PlayBGM(string _path, bool _loop)
	{
		AddClip(_path);
		bgmSource_.clip = clipList_[_path];
		bgmSource_.loop = _loop;
		bgmSource_.Play();
	}

	public void StopBGM()
	{
		bgmSource_.Stop();
	}

	public void AllStopSound()
	{
		bgmSource_.Stop();
		for (int i = 0; i < effectSourceList_.Count; ++i)
		{
			effectSourceList_[i].Stop();
		}
	}
}
