using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix
{
    // A full-screen image over everything: FadeOut covers the screen, FadeIn uncovers it, both
    // from the current cover and in real time (pauses don't stop a fade). A new fade replaces the
    // running one; the callback runs when a fade completes.
    public class Fader : Singleton<Fader>
    {
        [SerializeField] private CanvasGroup _group;
        [SerializeField] private Image _image;

        private CoroutineHandle _fade;

        private void Awake()
        {
            if (_group == null)
            {
                gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _group = gameObject.AddComponent<CanvasGroup>();
                _group.alpha = 0f;
            }
            if (_image == null)
            {
                var image = new GameObject("FadeImage");
                image.transform.SetParent(transform, false);
                _image = image.AddComponent<Image>();
            }
        }

        protected override void OnDestroy()
        {
            Timing.KillCoroutines(_fade);
            base.OnDestroy();
        }

        public void FadeOut(float duration, Action faded, FadeType type)
        {
            Fade(1f, duration, faded, type);
        }

        public void FadeIn(float duration, Action faded, FadeType type)
        {
            Fade(0f, duration, faded, type);
        }

        public float FadeOut_Async(float duration, Action faded, FadeType type)
        {
            return Timing.WaitUntilDone(Fade(1f, duration, faded, type));
        }

        public float FadeIn_Async(float duration, Action faded, FadeType type)
        {
            return Timing.WaitUntilDone(Fade(0f, duration, faded, type));
        }

        // Stops any fade and leaves the screen faded in (clear) or out (covered).
        public void ResetFade(FadeDirection direction)
        {
            Timing.KillCoroutines(_fade);
            _group.alpha = direction == FadeDirection.In ? 0f : 1f;
        }

        private CoroutineHandle Fade(float target, float duration, Action faded, FadeType type)
        {
            Timing.KillCoroutines(_fade);
            _image.color = Color.black;
            _fade = Timing.RunCoroutine(Fade_Sequence(target, duration, faded));
            return _fade;
        }

        private IEnumerator<float> Fade_Sequence(float target, float duration, Action faded)
        {
            float start = _group.alpha;
            for (float time = 0f; time < duration; time += PrinelixTime.DeltaTime)
            {
                _group.alpha = Mathf.Lerp(start, target, time / duration);
                yield return 0f;
            }
            _group.alpha = target;
            faded?.Invoke();
        }
    }
}
