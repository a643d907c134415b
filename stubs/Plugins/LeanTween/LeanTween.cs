// Stand-in for LeanTween (tweening plug-in): real tweens over frames, driven by EngineLoop.TweenUpdate.
// Each tween reads its start value when its delay is over, eases a 0..1 ratio and applies it every frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeOutSine, easeInOutExpo,
	easeInBack, easeOutBack, easeOutBounce, easeInOutBounce, animationCurve
}

public class LTDescr
{
	public AnimationCurve animationCurve;

	internal GameObject target;
	internal float time, delay, passed;
	internal bool paused, started, done;
	internal Func<Action<float>> begin;
	Action<float> _apply;
	LeanTweenType _ease = LeanTweenType.linear;
	Action _onComplete;
	Action<object> _onCompleteObject;
	object _onCompleteParam;

	public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { _onCompleteObject = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete, object param) { _onCompleteObject = onComplete; _onCompleteParam = param; return this; }
	public LTDescr setOnCompleteParam(object param) { _onCompleteParam = param; return this; }
	public LTDescr setEase(LeanTweenType ease) { _ease = ease; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }

	// Advances by dt seconds; true once finished.
	internal bool Advance(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f) return false;
			dt = -delay;
		}
		if (!started)
		{
			started = true;
			_apply = begin();
		}
		passed += dt;
		float ratio = time <= 0f ? 1f : Mathf.Min(1f, passed / time);
		_apply(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(ratio) : Ease(_ease, ratio));
		return ratio >= 1f;
	}

	internal void Complete()
	{
		if (_onComplete != null) _onComplete();
		if (_onCompleteObject != null) _onCompleteObject(_onCompleteParam);
	}

	static float Ease(LeanTweenType ease, float t)
	{
		const float c1 = 1.70158f, c3 = c1 + 1f;
		switch (ease)
		{
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? (float)Math.Pow(2, 20f * t - 10f) / 2f : (2f - (float)Math.Pow(2, 10f - 20f * t)) / 2f;
			case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
			case LeanTweenType.easeOutBack: t -= 1f; return 1f + c3 * t * t * t + c1 * t * t;
			case LeanTweenType.easeOutBounce: return Bounce(t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
			default: return t;
		}
	}

	static float Bounce(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> _tweens = new List<LTDescr>();

	static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
	{
		// Re-subscribing keeps exactly one handler, even after EngineLoop.Reset dropped it.
		EngineLoop.TweenUpdate -= Update;
		EngineLoop.TweenUpdate += Update;
		var tween = new LTDescr { target = target, time = time, begin = begin };
		_tweens.Add(tween);
		return tween;
	}

	static void Update()
	{
		float dt = Time.deltaTime;
		foreach (var tween in _tweens.ToArray())
		{
			if (tween.done || tween.paused) continue;
			// A tween whose object has been destroyed ends; a delayed call has no object.
			if (!ReferenceEquals(tween.target, null) && tween.target == null) { tween.done = true; continue; }
			if (!tween.Advance(dt)) continue;
			tween.done = true;
			tween.Complete();
		}
		_tweens.RemoveAll(t => t.done);
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime, () => r => { }).setOnComplete(callback);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Add(gameObject, time, () => r => { });
	}

	public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, () => r => onUpdate(from + (to - from) * r));
	}

	public static LTDescr value(GameObject gameObject, Action<Vector2> onUpdate, Vector2 from, Vector2 to, float time)
	{
		return Add(gameObject, time, () => r => onUpdate(from + (to - from) * r));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () => { var from = t.localScale; return r => t.localScale = Vector3.LerpUnclamped(from, to, r); });
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () => { var from = t.position; return r => t.position = Vector3.LerpUnclamped(from, to, r); });
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () => { var from = t.localPosition; return r => t.localPosition = Vector3.LerpUnclamped(from, to, r); });
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			float from = t.position.y;
			return r => { var p = t.position; p.y = from + (to - from) * r; t.position = p; };
		});
	}

	// The first and last points only shape the curve: the path runs through points[1] .. points[n-2],
	// each Catmull-Rom section taking an equal share of the time.
	public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] points, float time)
	{
		var t = gameObject.transform;
		var p = (Vector3[])points.Clone();
		return Add(gameObject, time, () => r =>
		{
			if (p.Length < 4) { t.localPosition = Vector3.LerpUnclamped(p[0], p[p.Length - 1], r); return; }
			int sections = p.Length - 3;
			int i = Mathf.Min((int)(r * sections), sections - 1);
			float u = r * sections - i;
			Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
			t.localPosition = 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * u * u + (3f * b - a - 3f * c + d) * u * u * u);
		});
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () => { var from = t.eulerAngles; return r => t.eulerAngles = LerpAngles(from, to, r); });
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, time, () => { var from = t.localEulerAngles; return r => t.localEulerAngles = LerpAngles(from, to, r); });
	}

	static Vector3 LerpAngles(Vector3 from, Vector3 to, float r)
	{
		Func<float, float, float> turn = (a, b) => a + ((b - a) % 360f + 540f) % 360f - 180f;
		return Vector3.LerpUnclamped(from, new Vector3(turn(from.x, to.x), turn(from.y, to.y), turn(from.z, to.z)), r);
	}

	// Fades a CanvasGroup if the object has one, else its UI Graphic, else its renderer's material colour.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, () =>
		{
			var group = gameObject.GetComponent<CanvasGroup>();
			if (group != null) { float from = group.alpha; return r => group.alpha = from + (to - from) * r; }
			var graphic = gameObject.GetComponent<Graphic>();
			if (graphic != null) return FadeColour(() => graphic.color, c => graphic.color = c, to);
			var renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) return FadeColour(() => renderer.material.color, c => renderer.material.color = c, to);
			return r => { };
		});
	}

	public static LTDescr alpha(RectTransform rectTransform, float to, float time)
	{
		return alpha(rectTransform.gameObject, to, time);
	}

	static Action<float> FadeColour(Func<Color> get, Action<Color> set, float to)
	{
		float from = get().a;
		return r => { var c = get(); c.a = from + (to - from) * r; set(c); };
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (var tween in _tweens)
			if (ReferenceEquals(tween.target, gameObject)) tween.done = true;
	}

	public static void pause(GameObject gameObject)
	{
		foreach (var tween in _tweens)
			if (ReferenceEquals(tween.target, gameObject)) tween.paused = true;
	}

	public static void resume(GameObject gameObject)
	{
		foreach (var tween in _tweens)
			if (ReferenceEquals(tween.target, gameObject)) tween.paused = false;
	}
}
