// Stand-in for DOTween's extension methods (DG.Tweening): tween settings, sequence building and the DO… shortcuts on Unity objects.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.duration, t);
		public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastInsert, t);
	}

	public static class TweenExtensions
	{
		public static bool IsPlaying(this Tween t) => !t.killed && !t.complete;
		// Stops the tween, jumping it to its end first when complete is true.
		public static void Kill(this Tween t, bool complete = false) { if (complete) t.Complete(); DOTween.Kill(t); }
	}

	public static class ShortcutExtensions
	{
		static TweenerCore<float> F(Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
			=> new TweenerCore<float>(target, get, set, end, duration, (a, b, t) => a + (b - a) * t);
		static TweenerCore<Vector3> V3(Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
			=> new TweenerCore<Vector3>(target, get, set, end, duration, Vector3.LerpUnclamped);

		public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
			=> V3(target, () => target.position, v => target.position = v, endValue, duration);
		public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration)
			=> F(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration);
		public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration)
			=> F(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration);
		public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
			=> V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

		public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
			=> V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
			=> target.DOScale(Vector3.one * endValue, duration);
		public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration)
			=> F(target, () => target.localScale.x, v => { Vector3 s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration);
		public static TweenerCore<float> DOScaleY(this Transform target, float endValue, float duration)
			=> F(target, () => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);

		public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> Rotate(target, false, endValue, duration, mode);
		/// <summary>
		/// This stub takes no RotateMode and always uses Fast, unlike DOTween's DOLocalRotate,
		/// which accepts a mode argument.
		/// </summary>
		public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
			=> Rotate(target, true, endValue, duration, RotateMode.Fast);
		static TweenerCore<Vector3> Rotate(Transform tr, bool local, Vector3 end, float duration, RotateMode mode)
		{
			var options = new QuaternionOptions { rotateMode = mode };
			Quaternion start = Quaternion.identity;
			return V3(tr, () => { start = local ? tr.localRotation : tr.rotation; return options.StartAngles(start, end); },
				v => { Quaternion q = options.Rotation(v); if (local) tr.localRotation = q; else tr.rotation = q; }, end, duration);
		}

		public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
			=> new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) => a + (b - a) * t);
		public static TweenerCore<float> DOAnchorPosX(this RectTransform target, float endValue, float duration)
			=> F(target, () => target.anchoredPosition.x, v => { Vector2 p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration);
		public static TweenerCore<float> DOAnchorPosY(this RectTransform target, float endValue, float duration)
			=> F(target, () => target.anchoredPosition.y, v => { Vector2 p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration);

		// Fades tween the alpha alone, so colour changes made meanwhile are kept.
		public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
			=> F(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);
		public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
			=> F(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);
		public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
			=> F(target, () => target.alpha, v => target.alpha = v, endValue, duration);
		public static TweenerCore<Color> DOColor(this SpriteRenderer target, Color endValue, float duration)
			=> new TweenerCore<Color>(target, () => target.color, v => target.color = v, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));

		// Kills the target's running tweens (not those held by a sequence), completing them first when complete is true.
		public static int DOKill(this Component target, bool complete = false)
			=> DOTween.ForTarget(target, t => { if (complete) t.Complete(); DOTween.Kill(t); });
		// Completes the target's running tweens (not those held by a sequence), running their OnComplete. withCallbacks only
		// concerns DOTween's sequence callbacks (AppendCallback), which the game does not use.
		public static int DOComplete(this Component target, bool withCallbacks = false)
			=> DOTween.ForTarget(target, t => t.Complete());
	}
}

namespace DG.Tweening.Plugins.Options
{
	// How a rotate tween goes from the current rotation to its end angles.
	public struct QuaternionOptions
	{
		public RotateMode rotateMode;

		// Fast: the current angles moved by whole turns to within 180 degrees of the end (the short way);
		// FastBeyond360: the current angles as they are.
		internal Vector3 StartAngles(Quaternion current, Vector3 end)
		{
			Vector3 e = current.eulerAngles;
			// Any mode other than Fast starts from the current angles as they are and tweens to
			// end as absolute angles, so WorldAxisAdd and LocalAxisAdd act like FastBeyond360
			// here, unlike DOTween, where they add end to the current rotation.
			return rotateMode == RotateMode.Fast ? new Vector3(Near(e.x, end.x), Near(e.y, end.y), Near(e.z, end.z)) : e;
		}

		internal Quaternion Rotation(Vector3 angles) => Quaternion.Euler(angles);

		static float Near(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
			return to - d;
		}
	}
}
