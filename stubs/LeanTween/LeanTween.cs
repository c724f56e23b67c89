// Stand-in for the LeanTween plug-in's LeanTween, LTDescr and LeanTweenType (headless, only the members the game calls).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	/// <summary>
	/// Only seven ease types are declared here, far fewer than LeanTween's own LeanTweenType; any
	/// other type falls to the linear default case in LTDescr.Ease.
	/// </summary>
	linear, easeOutQuad, easeOutCubic, easeOutQuart, easeOutSine, easeInQuart, easeInExpo
}

// One tween: eases a ratio from 0 to 1 over its time and hands it to the property it drives.
public class LTDescr
{
	internal UnityEngine.Object m_Target;
	internal float m_Time;
	internal double m_Passed;
	internal LeanTweenType m_Ease;
	internal int m_Loops = 1;
	internal bool m_Started;
	internal Action m_Begin;
	internal Action<float> m_Apply;
	internal Action<float> m_OnUpdate;
	internal Action m_OnComplete;

	public int id { get; internal set; }

	public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }
	public LTDescr setOnComplete(Action onComplete) { m_OnComplete = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { m_OnUpdate = onUpdate; return this; }
	// Plays the tween this many times from its start value; a negative count repeats for ever.
	public LTDescr setRepeat(int repeat) { m_Loops = repeat; return this; }

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutQuart: return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case LeanTweenType.easeInQuart: return t * t * t * t;
			case LeanTweenType.easeInExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			default: return t;
		}
	}

	// Advances by dt; false once the tween is over (or its object is gone).
	internal bool Step(float dt)
	{
		if (m_Target == null) return false;
		if (!m_Started) { m_Started = true; m_Begin?.Invoke(); }
		m_Passed += dt;
		float ratio = m_Time <= 0f ? 1f : (float)Math.Min(m_Passed / m_Time, 1.0);
		m_Apply(Ease(m_Ease, ratio));
		if (ratio < 1f) return true;
		if (m_Loops < 0 || m_Loops > 1)
		{
			if (m_Loops > 1) m_Loops--;
			m_Passed = 0;
			return true;
		}
		return false;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
	static readonly Action s_Ticker = Tick;
	static int s_NextId = 1;

	// Tweens live as long as the player loop runs the ticker; after Engine.Reset the old ones are dropped.
	static void Sync()
	{
		if (Engine.Tickers.Contains(s_Ticker)) return;
		s_Tweens.Clear();
		Engine.Tickers.Add(s_Ticker);
	}

	static void Tick()
	{
		float dt = Time.deltaTime;
		foreach (var t in s_Tweens.ToArray())
		{
			if (!s_Tweens.Contains(t)) continue;
			bool more;
			try { more = t.Step(dt); }
			catch (Exception e) { Engine.Report(e); more = false; t.m_OnComplete = null; }
			if (more) continue;
			s_Tweens.Remove(t);
			if (t.m_Target != null) t.m_OnComplete?.Invoke();
		}
	}

	static LTDescr Add(UnityEngine.Object target, float time, Action begin, Action<float> apply)
	{
		Sync();
		var d = new LTDescr { id = s_NextId++, m_Target = target, m_Time = time, m_Begin = begin, m_Apply = apply };
		s_Tweens.Add(d);
		return d;
	}

	public static bool isTweening(int uniqueId)
	{
		Sync();
		return s_Tweens.Exists(t => t.id == uniqueId);
	}

	public static void cancel(int uniqueId)
	{
		Sync();
		s_Tweens.RemoveAll(t => t.id == uniqueId);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = null;
		d = Add(gameObject, time, null, e => d.m_OnUpdate?.Invoke(from + (to - from) * e));
		return d;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		var tr = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = tr.position, e => tr.position = Vector3.LerpUnclamped(from, to, e));
	}

	public static LTDescr moveX(RectTransform rectTrans, float to, float time)
	{
		float from = 0f;
		return Add(rectTrans, time, () => from = rectTrans.anchoredPosition.x, e =>
		{
			var p = rectTrans.anchoredPosition;
			p.x = from + (to - from) * e;
			rectTrans.anchoredPosition = p;
		});
	}

	public static LTDescr moveY(RectTransform rectTrans, float to, float time)
	{
		float from = 0f;
		return Add(rectTrans, time, () => from = rectTrans.anchoredPosition.y, e =>
		{
			var p = rectTrans.anchoredPosition;
			p.y = from + (to - from) * e;
			rectTrans.anchoredPosition = p;
		});
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		Vector3 from = Vector3.zero;
		return Add(rectTrans, time, () => from = rectTrans.localScale, e => rectTrans.localScale = Vector3.LerpUnclamped(from, to, e));
	}

	// Fades the colour of the UI graphic on the rect's object.
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		Graphic g = null;
		float from = 0f;
		return Add(rectTrans, time, () => { g = rectTrans.GetComponent<Graphic>(); if (g != null) from = g.color.a; }, e =>
		{
			if (g == null) return;
			var c = g.color;
			c.a = from + (to - from) * e;
			g.color = c;
		});
	}
}
