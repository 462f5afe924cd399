// Small working replacement for the LeanTween tweening library: scale, move and alpha tweens with delays and eases.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeInExpo, easeOutExpo, easeInBack, easeOutBack, easeOutQuint, easeOutCubic, easeOutElastic }

public class LTDescr
{
	readonly UnityEngine.Object _target;
	readonly Func<Vector2> _read;
	readonly Action<Vector2> _write;
	readonly Vector2 _to;
	readonly float _time, _start;
	float _delay;
	bool _begun;
	Vector2 _from;
	LeanTweenType _ease;

	internal LTDescr(UnityEngine.Object target, Func<Vector2> read, Action<Vector2> write, Vector2 to, float time)
	{
		_target = target;
		_read = read;
		_write = write;
		_to = to;
		_time = time;
		_start = Time.time;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		_ease = ease;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		_delay = delay;
		return this;
	}

	/// <summary>Moves from the value at the end of the delay toward the target; true once done or its object is gone.</summary>
	internal bool Tick()
	{
		if (_target == null) return true;
		var elapsed = Time.time - _start - _delay;
		if (elapsed < 0) return false;
		if (!_begun)
		{
			_begun = true;
			_from = _read();
		}
		var t = _time > 0 ? Math.Min(1f, elapsed / _time) : 1f;
		_write(_from + (_to - _from) * Ease(_ease, t));
		return t >= 1;
	}

	static float Ease(LeanTweenType ease, float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case LeanTweenType.easeInExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
			case LeanTweenType.easeOutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
			case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
			case LeanTweenType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			case LeanTweenType.easeOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
			case LeanTweenType.easeOutCubic: return 1 - (float)Math.Pow(1 - t, 3);
			case LeanTweenType.easeOutElastic:
				return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
			default: return t;
		}
	}
}

/// <summary>The hidden runner, made on first use, moves every tween each frame.</summary>
public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> _tweens = new List<LTDescr>();
	static LeanTween _runner;

	void Update() => _tweens.RemoveAll(t => t.Tick());

	static LTDescr Add(UnityEngine.Object target, Func<Vector2> read, Action<Vector2> write, Vector2 to, float time)
	{
		if (_runner == null)
		{
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			_runner = go.AddComponent<LeanTween>();
		}
		var tween = new LTDescr(target, read, write, to, time);
		_tweens.Add(tween);
		return tween;
	}

	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, () => new Vector2(t.localScale.x, 0), v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z), new Vector2(to, 0), time);
	}

	public static LTDescr scaleZ(GameObject gameObject, float to, float time)
	{
		var t = gameObject.transform;
		return Add(gameObject, () => new Vector2(t.localScale.z, 0), v => t.localScale = new Vector3(t.localScale.x, t.localScale.y, v.x), new Vector2(to, 0), time);
	}

	public static LTDescr move(RectTransform rectTransform, Vector2 to, float time)
		=> Add(rectTransform, () => rectTransform.anchoredPosition, v => rectTransform.anchoredPosition = v, to, time);

	/// <summary>The alpha of the Image and Text colours on that object.</summary>
	public static LTDescr alpha(RectTransform rectTransform, float to, float time)
	{
		var image = rectTransform.GetComponent<Image>();
		var text = rectTransform.GetComponent<Text>();
		return Add(rectTransform, () => new Vector2(image != null ? image.color.a : text != null ? text.color.a : 1, 0), v =>
		{
			if (image != null) image.color = new Color(image.color.r, image.color.g, image.color.b, v.x);
			if (text != null) text.color = new Color(text.color.r, text.color.g, text.color.b, v.x);
		}, new Vector2(to, 0), time);
	}
}
