/*
 * Awake subscribes to both events, and OnDestroy must remove the same handlers. Show sends each
 * notification to the screen or to the FIFO queue. Update times the current one with _shownFor and
 * pulls the next from the queue. _current is null exactly when nothing is showing, and that null
 * is what lets a new notification show at once.
 */
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix
{
    // Shows notifications one at a time on a line of screen text, each for its duration in real
    // time; others wait their turn, immediate ones don't. Takes them directly or as
    // NewNotificationEvents, and shows the objective of a NewObjectiveNotificationEvent.
    public class NotificationSystem : Singleton<NotificationSystem>
    {
        private const float DEFAULT_DURATION = 3f;

        [SerializeField] private Text _text;

        private readonly Queue<Notification> _queue = new Queue<Notification>();
        private Notification _current;
        private float _shownFor;

        private void Awake()
        {
            if (_text == null)
            {
                // With no text assigned, this object becomes an overlay canvas carrying a child
                // Text.
                gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                var text = new GameObject("NotificationText");
                text.transform.SetParent(transform, false);
                _text = text.AddComponent<Text>();
            }
            _text.text = string.Empty;
            EventManager.AddListener<NewNotificationEvent>(EventManager_NewNotification);
            EventManager.AddListener<NewObjectiveNotificationEvent>(EventManager_NewObjectiveNotification);
        }

        protected override void OnDestroy()
        {
            EventManager.RemoveListener<NewNotificationEvent>(EventManager_NewNotification);
            EventManager.RemoveListener<NewObjectiveNotificationEvent>(EventManager_NewObjectiveNotification);
            base.OnDestroy();
        }

        private void EventManager_NewNotification(NewNotificationEvent e)
        {
            Show(e.Notification);
        }

        private void EventManager_NewObjectiveNotification(NewObjectiveNotificationEvent e)
        {
            // An objective comes out as an ordinary, non-immediate notification with the default 3
            // seconds.
            NewNotification(e.Notification.Objective);
        }

        public void NewNotification(string message, float duration = DEFAULT_DURATION)
        {
            Show(new Notification(message, duration, false));
        }

        // The next one waiting shows on the next frame.
        public void KillCurrentNotification()
        {
            Display(null);
        }

        private void Show(Notification notification)
        {
            // An immediate notification replaces the current one outright. The replaced one is
            // dropped, not queued again.
            if (notification.Immediate || _current == null)
            {
                Display(notification);
            }
            else
            {
                _queue.Enqueue(notification);
            }
        }

        private void Display(Notification notification)
        {
            _current = notification;
            // Each newly shown notification starts its own timer from zero.
            _shownFor = 0f;
            _text.text = notification != null ? notification.Message : string.Empty;
        }

        private void Update()
        {
            if (_current == null)
            {
                if (_queue.Count > 0)
                {
                    // Shown while idle, it starts counting on the following frame.
                    Display(_queue.Dequeue());
                }
                return;
            }
            _shownFor += PrinelixTime.DeltaTime;
            if (_shownFor >= _current.Duration)
            {
                // For example, a duration of 3 ends on the first frame where the summed deltas
                // reach 3. The next queued notification then appears in that same frame, or the
                // line clears.
                Display(_queue.Count > 0 ? _queue.Dequeue() : null);
            }
        }
    }
}
