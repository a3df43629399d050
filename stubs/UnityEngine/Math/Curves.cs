// Engine stand-in (UnityEngine): AnimationCurve (Hermite keyframe curve), Keyframe, WrapMode, Gradient
// and its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        /// <summary>
        /// value, inTangent and outTangent have no setters here, while Unity's Keyframe lets all
        /// three be written; nothing in this stub sets the tangents, so they stay zero.
        /// </summary>
        public float value { get; }
        public float inTangent { get; }
        public float outTangent { get; }

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> _keys = new List<Keyframe>();

        /// <summary>
        /// Both wrap modes are fixed at ClampForever here, whereas Unity lets preWrapMode and
        /// postWrapMode be set.
        /// </summary>
        public WrapMode preWrapMode { get; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; } = WrapMode.ClampForever;
        /// <summary>
        /// keys is write-only in this stub, unlike Unity, whose keys property can also be read.
        /// </summary>
        public Keyframe[] keys
        {
            set { _keys.Clear(); if (value != null) _keys.AddRange(value); _keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public float Evaluate(float time)
        {
            int n = _keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return _keys[0].value;
            float start = _keys[0].time, end = _keys[n - 1].time, len = end - start;
            if (time < start) time = Wrap(time, start, len, preWrapMode);
            else if (time > end) time = Wrap(time, start, len, postWrapMode);
            if (time <= start) return _keys[0].value;
            if (time >= end) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value; // stepped
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }

        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
            return time; // clamp
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Both key arrays are write-only here, while Unity's Gradient can return them; there is
        /// also no gradient mode, so Evaluate always blends and never steps as Unity's fixed mode
        /// does.
        /// </summary>
        public GradientColorKey[] colorKeys
        {
            set { _colorKeys = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone(); Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            set { _alphaKeys = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone(); Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            int n = _colorKeys.Length;
            if (n > 0)
            {
                int i = Array.FindIndex(_colorKeys, k => k.time >= time);
                if (i < 0) c = _colorKeys[n - 1].color;
                else if (i == 0) c = _colorKeys[0].color;
                else
                {
                    GradientColorKey a = _colorKeys[i - 1], b = _colorKeys[i];
                    c = Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            float alpha = 1f; // no alpha keys: opaque
            n = _alphaKeys.Length;
            if (n > 0)
            {
                int i = Array.FindIndex(_alphaKeys, k => k.time >= time);
                if (i < 0) alpha = _alphaKeys[n - 1].alpha;
                else if (i == 0) alpha = _alphaKeys[0].alpha;
                else
                {
                    GradientAlphaKey a = _alphaKeys[i - 1], b = _alphaKeys[i];
                    alpha = Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
