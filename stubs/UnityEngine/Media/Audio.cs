// Engine stand-in (UnityEngine, UnityEngine.Audio): audio sources, clips, the listener, filters and the
// mixer. Nothing is heard: a source holds its settings and plays for its clip's length in unscaled time
// (a looping one until stopped); the mixer holds its exposed parameters and active snapshot.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioClip
    {
        // Seconds of sound; a blank placeholder clip takes it from its asset data (0 if none).
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour, IMediaTick
    {
        bool _playing, _seek;
        float _time, _volume = 1f, _oneShotLeft;

        public AudioClip clip { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        // Setting time while stopped or playing seeks: the next Play starts there.
        public float time { get => _time; set { _time = Mathf.Max(0f, value); _seek = true; } }

        public bool isPlaying => isActiveAndEnabled && (_playing || _oneShotLeft > 0f);

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            if (!_seek) _time = 0f;
            _seek = false;
            _playing = true;
            MediaTicker.Track(this);
        }

        public void Stop()
        {
            _playing = false;
            _seek = false;
            _time = 0f;
            _oneShotLeft = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled || clip == null) return;
            _oneShotLeft = Mathf.Max(_oneShotLeft, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
            MediaTicker.Track(this);
        }

        bool IMediaTick.Tick(float dt)
        {
            if (!isActiveAndEnabled) { Stop(); return false; } // disabling a source stops it
            float step = Time.unscaledDeltaTime; // sound is not slowed by timeScale
            _oneShotLeft = Mathf.Max(0f, _oneShotLeft - step);
            if (_playing)
            {
                float len = clip != null ? clip.length : 0f;
                _time += step * Mathf.Abs(pitch);
                if (_time >= len)
                {
                    if (loop && len > 0f) _time %= len;
                    else { _playing = false; _time = 0f; }
                }
            }
            return _playing || _oneShotLeft > 0f;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    // Only its enabled state matters: there is no signal to filter.
    public sealed class AudioLowPassFilter : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> _params = new Dictionary<string, float>();
        internal AudioMixerSnapshot _snapshot;

        public bool SetFloat(string name, float value) { _params[name] = value; return true; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        // There is no sound to blend, so the snapshot becomes the mixer's active one at once.
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer._snapshot = this;
        }
    }
}
