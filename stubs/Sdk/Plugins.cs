// Stand-ins for DOTween (DG.Tweening), the skid-mark asset (Skidmarks, WheelSkid: plain components that draw nothing)
// and Google Mobile Ads' AppLovin mediation (Initialize does nothing).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public class Tweener
	{
		internal Transform target_;
		internal Vector3 from_, to_;
		internal float duration_, elapsed_;
		internal TweenCallback onComplete_;

		public Tweener OnComplete(TweenCallback action)
		{
			onComplete_ = action;
			return this;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			var tween = new Tweener { target_ = target, from_ = target.localScale, to_ = Vector3.one * endValue, duration_ = duration };
			DOTweenComponent.Instance.tweens_.Add(tween);
			return tween;
		}
	}

	// Scales over the frames, then calls back.
	class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent instance_;
		internal readonly List<Tweener> tweens_ = new List<Tweener>();

		internal static DOTweenComponent Instance
		{
			get
			{
				if (instance_ == null)
				{
					var go = new GameObject("[DOTween]");
					instance_ = go.AddComponent<DOTweenComponent>();
					DontDestroyOnLoad(go);
				}
				return instance_;
			}
		}

		void Update()
		{
			foreach (Tweener tween in tweens_.ToList())
			{
				tween.elapsed_ += Time.deltaTime;
				float k = Mathf.Clamp01(tween.elapsed_ / tween.duration_);
				// The scale changes linearly in time here. DOTween's default ease is OutQuad, so
				// the scale differs between start and end, though the end value matches.
				tween.target_.localScale = Vector3.Lerp(tween.from_, tween.to_, k);
				if (k < 1) continue;
				tweens_.Remove(tween);
				if (tween.onComplete_ != null) tween.onComplete_();
			}
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
	public class AppLovin
	{
		public static void Initialize() { }
	}
}

public class Skidmarks : MonoBehaviour { }

public class WheelSkid : MonoBehaviour
{
	public void SetRigidBody(Rigidbody body) { }
}
