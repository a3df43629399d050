// Stand-in for LeanTween: tweens a value (or a transform's local y) from one number to another over
// time with an easing curve, advanced each frame on the engine stand-in's player loop by a hidden
// LeanTween component (Time.deltaTime, or Time.unscaledDeltaTime with setIgnoreTimeScale).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five easing curves exist in this stub; LeanTween itself defines many more, such as
/// easeOutQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType { linear, easeInOutQuad, easeInOutCubic, easeInCirc, easeOutBounce }

public class LTDescr
{
    internal GameObject Owner;
    internal Action<float> OnUpdate;
    internal Action Complete;
    internal Transform MoveY; // moveLocalY: the start is read when the tween starts
    internal float From, To, Time, Delay, Passed;
    internal LeanTweenType Ease = LeanTweenType.linear;
    internal bool IgnoreTimeScale, Started, Dead;

    public LTDescr setEase(LeanTweenType easeType) { Ease = easeType; return this; }
    public LTDescr setEaseInCirc() => setEase(LeanTweenType.easeInCirc);
    public LTDescr setDelay(float delay) { Delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { Complete = onComplete; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { IgnoreTimeScale = useUnScaledTime; return this; }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween _instance;
    private readonly List<LTDescr> _tweens = new List<LTDescr>();

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(new LTDescr { Owner = gameObject, OnUpdate = callOnUpdate, From = from, To = to, Time = time });

    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Add(new LTDescr { Owner = gameObject, From = from, To = to, Time = time });

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Add(new LTDescr { Owner = gameObject, MoveY = gameObject.transform, To = to, Time = time });

    // Drops every tween on the object without calling its completion.
    public static void cancel(GameObject gameObject)
    {
        if (_instance == null)
            return;
        foreach (var tween in _instance._tweens)
            if (tween.Owner == gameObject)
                tween.Dead = true;
        _instance._tweens.RemoveAll(t => t.Dead);
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_instance == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<LeanTween>();
        }
        _instance._tweens.Add(tween);
        return tween;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    private void Update()
    {
        // Callbacks may cancel or start tweens; new ones start next frame.
        foreach (var tween in _tweens.ToArray())
        {
            if (tween.Dead)
                continue;
            if (tween.Owner == null)
            {
                tween.Dead = true; // its object was destroyed
                continue;
            }
            float dt = tween.IgnoreTimeScale ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
            if (tween.Delay > 0f)
            {
                tween.Delay -= dt;
                if (tween.Delay > 0f)
                    continue;
                dt = -tween.Delay;
            }
            if (!tween.Started)
            {
                tween.Started = true;
                if (tween.MoveY != null)
                    tween.From = tween.MoveY.localPosition.y;
            }
            tween.Passed += dt;
            float ratio = tween.Time <= 0f ? 1f : Mathf.Clamp01(tween.Passed / tween.Time);
            float value = tween.From + (tween.To - tween.From) * Ease(tween.Ease, ratio);
            try
            {
                if (tween.MoveY != null)
                {
                    var p = tween.MoveY.localPosition;
                    tween.MoveY.localPosition = new Vector3(p.x, value, p.z);
                }
                tween.OnUpdate?.Invoke(value);
                if (ratio >= 1f)
                {
                    tween.Dead = true;
                    tween.Complete?.Invoke();
                }
            }
            catch (Exception e)
            {
                tween.Dead = true;
                Debug.LogException(e);
            }
        }
        _tweens.RemoveAll(t => t.Dead);
    }

    private static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInCirc:
                return 1f - (float)Math.Sqrt(1f - t * t);
            case LeanTweenType.easeOutBounce:
                const float n = 7.5625f, d = 2.75f;
                if (t < 1f / d)
                    return n * t * t;
                if (t < 2f / d)
                    return n * (t -= 1.5f / d) * t + 0.75f;
                if (t < 2.5f / d)
                    return n * (t -= 2.25f / d) * t + 0.9375f;
                return n * (t -= 2.625f / d) * t + 0.984375f;
            default:
                return t;
        }
    }
}
