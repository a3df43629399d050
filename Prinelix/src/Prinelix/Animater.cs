using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Plays the arms' item animations, one animator state per AnimationType. A type whose clip the
    /// animator controller lacks gets a blank placeholder clip of DEFAULT_LENGTH.
    /// </summary>
    public class Animater : MonoBehaviour
    {
        private const float DEFAULT_LENGTH = 1f;
        private const string PICKUP_STATE = "PICKUP";

        [SerializeField]
        private Animator _animator;

        private readonly Dictionary<AnimationType, AnimationClip> _placeholders = new Dictionary<AnimationType, AnimationClip>();

        public AnimationClip GetAnimation(AnimationType type)
        {
            string name = type.ToString();
            foreach (AnimationClip clip in _animator.runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
            {
                if (clip != null && clip.name == name)
                {
                    return clip;
                }
            }
            if (!_placeholders.TryGetValue(type, out AnimationClip placeholder))
            {
                _placeholders[type] = placeholder = new AnimationClip { name = name, length = DEFAULT_LENGTH };
            }
            return placeholder;
        }

        // Plays the part of the clip given by startPercentage (1 is all of it) at speed, a negative
        // speed playing it backward, then calls action.
        public Coroutine Play(AnimationType type, Action action, float speed = 1f, float startPercentage = 1f)
        {
            return StartCoroutine(Play_Sequence(type, action, speed, startPercentage));
        }

        private IEnumerator Play_Sequence(AnimationType type, Action action, float speed, float startPercentage)
        {
            float rate = Mathf.Max(Mathf.Abs(speed), 0.01f);
            _animator.speed = rate;
            _animator.Play(type.ToString());
            yield return new WaitForSeconds(GetAnimation(type).length * startPercentage / rate);
            _animator.speed = 1f;
            action?.Invoke();
        }

        public void PlayPickupAnimation()
        {
            _animator.Play(PICKUP_STATE);
        }

        // The arms take the held item's idle pose, or none with empty hands.
        public void Hold(IPickupable pickupable)
        {
            _animator.CrossFade((pickupable.IsNullOrDestroyed() ? AnimationType.NONE : pickupable.Idle).ToString(), 0.1f);
        }
    }
}
