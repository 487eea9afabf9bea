// Stand-in for DOTween: fades a Text's alpha and scales a Transform over loop time,
// run each step by a behaviour of its own.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {

	public enum Ease {
		Linear, InQuad
	}

	public class Tween {
		internal Action<float> set;
		internal float duration, elapsed;
		/// <summary>
		/// An ease that is never set stays Linear in this stub, whereas DOTween's default ease is
		/// OutQuad.
		/// </summary>
		internal Ease ease;
		internal object id;
		internal bool playing = true;

		public Tween SetEase (Ease ease) {
			this.ease = ease;
			return this;
		}

		public Tween SetId (object id) {
			this.id = id;
			return this;
		}

		public Tween Play () {
			playing = true;
			return this;
		}

		public Tween Pause () {
			playing = false;
			return this;
		}
	}

	public class DOTween : MonoBehaviour {
		static readonly List<Tween> tweens = new ();
		static GameObject runner;

		internal static Tween To (Action<float> set, float duration) {
			if (runner == null) {
				runner = new GameObject ("[DOTween]");
				runner.AddComponent<DOTween> ();
				DontDestroyOnLoad (runner);
			}
			Tween tween = new Tween { set = set, duration = duration };
			tweens.Add (tween);
			return tween;
		}

		public static void PlayAll () {
			tweens.ForEach (tween => tween.playing = true);
		}

		public static void PauseAll () {
			tweens.ForEach (tween => tween.playing = false);
		}

		public static void Kill (object id) {
			// Only ids are matched in this stub, whereas DOTween's Kill also removes tweens whose
			// target is the given object.
			tweens.RemoveAll (tween => tween.id == id);
		}

		void Update () {
			foreach (Tween tween in tweens.FindAll (tween => tween.playing)) {
				tween.elapsed += Time.deltaTime;
				float t = Math.Min (tween.elapsed / tween.duration, 1f);
				tween.set (tween.ease == Ease.InQuad ? t * t : t);
			}
			tweens.RemoveAll (tween => tween.elapsed >= tween.duration);
		}
	}

	public static class ShortcutExtensions {

		public static Tween DOFade (this Text target, float endValue, float duration) {
			float start = target.color.a;
			return DOTween.To (t => target.color.a = start + (endValue - start) * t, duration);
		}

		public static Tween DOScale (this Transform target, float endValue, float duration) {
			float start = target.localScale;
			return DOTween.To (t => target.localScale = start + (endValue - start) * t, duration);
		}
	}
}
