/*
 * Shows the hints one after another through a coroutine, waiting _secondsPerHint after each. With
 * the three default hints at 8 seconds, a run lasts 24 seconds. Calling ExecuteSequence again
 * stops any run in progress and starts again from the first hint. _sequence is set back to null at
 * the end, so it only ever holds a running sequence.
 */
using System.Collections;
using UnityEngine;

namespace Prinelix
{
    // The first hints after a shipwreck, shown one after another as notifications.
    public class Tutorial : MonoBehaviour
    {
        [SerializeField] private float _secondsPerHint = 8f;
        [SerializeField] private string[] _hints =
        {
            "Paddle the life raft to the nearest island.",
            "Keep an eye on your hunger, thirst and sleep on your watch.",
            "Gather what you find to craft tools and a shelter."
        };

        private Coroutine _sequence;

        public void ExecuteSequence()
        {
            if (_sequence != null)
            {
                StopCoroutine(_sequence);
            }
            _sequence = StartCoroutine(Sequence());
        }

        private IEnumerator Sequence()
        {
            foreach (string hint in _hints)
            {
                Singleton<NotificationSystem>.Instance.NewNotification(hint, _secondsPerHint);
                yield return new WaitForSeconds(_secondsPerHint);
            }
            _sequence = null;
        }
    }
}
