// Stand-in for DOTween's core (DG.Tweening): tweens, sequences, eases, loops and the manager that advances them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, OutExpo, OutBack }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, FastBeyond360 }

	public abstract class Tween
	{
		internal object target;
		internal Sequence parent;
		internal float delay, duration, delayElapsed, elapsed;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool started, complete, killed;

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
		internal abstract void Startup();
		internal abstract void Render(float position);
		internal virtual bool TargetDestroyed => target is UnityEngine.Object o && o == null;

		// Puts the tween at time t (counted after its delay), loops included; true once every loop has run.
		internal bool Goto(float t)
		{
			if (!started) { started = true; Startup(); }
			bool done = duration <= 0f || loops >= 0 && t >= duration * loops;
			int l = done ? Math.Max(loops, 1) - 1 : (int)(t / duration);
			float pos = done ? duration : t - l * duration;
			bool yoyo = loopType == LoopType.Yoyo;
			if (l > loop) { Render(yoyo && loop % 2 == 1 ? 0f : duration); if (!yoyo) Render(0f); }
			loop = l;
			Render(yoyo && l % 2 == 1 ? duration - pos : pos);
			return done;
		}

		internal void Advance(float dt)
		{
			if (delayElapsed < delay) { delayElapsed += dt; if (delayElapsed < delay) return; dt = delayElapsed - delay; }
			elapsed += dt;
			if (Goto(elapsed)) Finish();
		}

		// Jumps to the end and runs OnComplete; tweens that loop for ever cannot be completed.
		internal void Complete()
		{
			if (killed || complete || loops < 0) return;
			delayElapsed = delay; elapsed = FullDuration;
			Goto(elapsed);
			Finish();
		}

		void Finish() { complete = true; onComplete?.Invoke(); DOTween.Kill(this); }
	}

	public sealed class Sequence : Tween
	{
		readonly List<(Tween tween, float at)> m_items = new List<(Tween, float)>();
		internal float lastInsert;
		float m_lastPos;

		internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

		internal Sequence Insert(float at, Tween t)
		{
			if (t == null || t.killed || t.parent != null || t == this) return this;
			DOTween.Nest(t);
			t.parent = this;
			if (t.loops < 0) t.loops = 1;
			at += t.delay;
			t.delay = 0f;
			lastInsert = at;
			m_items.Add((t, at));
			duration = Math.Max(duration, at + t.FullDuration);
			return this;
		}

		internal override void Startup() { }

		// Forward: children reached start (reading their start value then) and run in order, firing their OnComplete.
		// Backward (yoyo or restart): children are rewound in reverse order.
		internal override void Render(float pos)
		{
			bool fwd = pos >= m_lastPos;
			m_lastPos = pos;
			for (int k = 0; k < m_items.Count && !killed; k++)
			{
				var (t, at) = m_items[fwd ? k : m_items.Count - 1 - k];
				float lt = pos - at;
				if (fwd)
				{
					if (lt < 0f || t.complete) continue;
					if (t.Goto(Math.Min(lt, t.FullDuration))) { t.complete = true; t.onComplete?.Invoke(); }
				}
				else if (t.started && lt < t.FullDuration)
				{
					t.complete = false;
					t.Goto(Math.Max(lt, 0f));
				}
			}
		}

		internal override bool TargetDestroyed => m_items.Exists(i => i.tween.TargetDestroyed);
	}

	public static class DOTween
	{
		static readonly List<Tween> s_active = new List<Tween>();
		static readonly Dictionary<object, List<Tween>> s_byTarget = new Dictionary<object, List<Tween>>(ReferenceEqualityComparer.Instance);
		static bool s_hooked;

		public static Sequence Sequence() => new Sequence();

		public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> new TweenerCore<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

		// Capacity only matters for DOTween's pools; here lists grow as needed.
		public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

		internal static void Add(Tween t)
		{
			if (!s_hooked) { s_hooked = true; Engine.PostUpdate += Update; }
			s_active.Add(t);
			Register(t, true);
		}

		// A tween put in a sequence is driven by it alone: it leaves the active list and its target's registry.
		// The sequence has no target of its own, so killing or completing a target never reaches it.
		internal static void Nest(Tween t)
		{
			s_active.Remove(t);
			Register(t, false);
		}

		internal static void Kill(Tween t)
		{
			t.killed = true;
			s_active.Remove(t);
			Register(t, false);
		}

		static void Register(Tween t, bool add)
		{
			if (t.target == null) return;
			if (!s_byTarget.TryGetValue(t.target, out List<Tween> list))
			{
				if (!add) return;
				s_byTarget[t.target] = list = new List<Tween>();
			}
			if (!add) { list.Remove(t); if (list.Count == 0) s_byTarget.Remove(t.target); }
			else if (!list.Contains(t)) list.Add(t);
		}

		// Runs op on every playing tween of target that no sequence holds; returns how many.
		internal static int ForTarget(object target, Action<Tween> op)
		{
			if (target == null || !s_byTarget.TryGetValue(target, out List<Tween> list)) return 0;
			Tween[] found = list.ToArray();
			foreach (Tween t in found) op(t);
			return found.Length;
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in s_active.ToArray())
			{
				if (t.killed) continue;
				if (t.TargetDestroyed) { Kill(t); continue; }
				try { t.Advance(dt); }
				catch (Exception e) { Debug.LogException(e); Kill(t); }
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	// A tween of one value of type T, read through the getter when it starts and written through the setter each frame.
	public sealed class TweenerCore<T> : Tween
	{
		readonly DOGetter<T> m_getter;
		readonly DOSetter<T> m_setter;
		readonly Func<T, T, float, T> m_lerp;
		internal T startValue, endValue;

		internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.target = target; m_getter = getter; m_setter = setter; this.endValue = endValue; this.duration = duration; m_lerp = lerp;
			DOTween.Add(this);
		}

		internal override void Startup() { startValue = m_getter(); }
		internal override void Render(float pos) =>
			m_setter(m_lerp(startValue, endValue, duration > 0f ? EaseManager.Evaluate(ease, pos / duration) : 1f));
	}

	internal static class EaseManager
	{
		const float Overshoot = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
				default: return t;
			}
		}
	}
}
