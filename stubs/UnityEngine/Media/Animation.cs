// Engine stand-in (UnityEngine): Animator (parameters, current state and its normalized time), legacy
// Animation with its AnimationStates (time, speed, wrap mode, layer), AnimationClip and particle
// systems. Nothing moves: states hold their values and their time advances once a frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        // Seconds; a blank placeholder clip takes it from its asset data (0 if none).
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        // The controller's clips; a state named like a clip lasts that clip's length.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime, _length;

        public bool IsName(string name) => _name != null && (name == _name || name.EndsWith("." + _name));
        public float normalizedTime => _normalizedTime;
        public float length => _length;
    }

    public class Animator : Behaviour, IMediaTick
    {
        Dictionary<string, object> _params = new Dictionary<string, object>();
        string _state;
        float _normalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        // Plays the state from its start, or lets it run on if it is already the current one.
        public void Play(string stateName)
        {
            if (_state != stateName) { _state = stateName; _normalizedTime = 0f; }
            MediaTicker.Track(this);
        }

        // There is no pose to blend, so the new state takes over at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);

        public void SetFloat(string name, float value) => _params[name] = value;
        public float GetFloat(string name) => _params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) => _params[name] = true;
        public void ResetTrigger(string name) => _params[name] = false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { _name = _state, _normalizedTime = _normalizedTime, _length = StateLength() };

        float StateLength()
        {
            foreach (var c in runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
                if (c != null && c.name == _state && c.length > 0f) return c.length;
            return 1f; // a state with no known clip lasts a second
        }

        bool IMediaTick.Tick(float dt)
        {
            if (isActiveAndEnabled && _state != null) _normalizedTime += dt * speed / StateLength();
            return _state != null;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState() { }

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime => length > 0f ? time / length : 0f;

        public static implicit operator bool(AnimationState state) => state != null;
    }

    // Legacy animation: one state per clip (the default clip and the serialized list), played by name.
    public sealed class Animation : Behaviour, IEnumerable, IMediaTick
    {
        [SerializeField] AnimationClip[] _clips = new AnimationClip[0];
        List<AnimationState> _states;
        WrapMode _wrapMode;

        public AnimationClip clip { get; set; }

        // Sets the default and every state's wrap mode.
        public WrapMode wrapMode
        {
            set { _wrapMode = value; foreach (var s in States) s.wrapMode = value; }
        }

        List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    if (clip != null) AddClip(clip, clip.name);
                    foreach (var c in _clips) if (c != null) AddClip(c, c.name);
                }
                return _states;
            }
        }

        public AnimationState this[string name] => States.Find(s => s.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            if (this[newName] == null) States.Add(new AnimationState { name = newName, clip = clip, wrapMode = _wrapMode });
        }

        public bool Play() => clip != null && Play(clip.name);

        // Enables the state (from where its time is) and stops the others on its layer.
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in States) if (s != state && s.layer == state.layer) s.enabled = false;
            state.enabled = true;
            MediaTicker.Track(this);
            return true;
        }

        // There is no pose to blend, so the faded-in state takes over at once.
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        // Stops and rewinds every state.
        public void Stop()
        {
            foreach (var s in States) { s.enabled = false; s.time = 0f; }
        }

        public IEnumerator GetEnumerator() => States.GetEnumerator();

        bool IMediaTick.Tick(float dt)
        {
            if (!isActiveAndEnabled) return true;
            bool playing = false;
            foreach (var s in States)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                float len = s.length;
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time = len > 0f ? Mathf.Repeat(s.time, len) : 0f;
                else if (s.wrapMode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, len);
                else if (s.speed >= 0f ? s.time >= len : s.time <= 0f) { s.enabled = false; s.time = 0f; }
                playing |= s.enabled;
            }
            return playing;
        }
    }

    // Emits nothing visible: holds whether it plays and whether emission is on.
    public sealed class ParticleSystem : Component
    {
        bool _playing, _emission = true;

        public bool isPlaying => _playing;
        public bool enableEmission { set => _emission = value; }

        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p._playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p._playing = false; }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
