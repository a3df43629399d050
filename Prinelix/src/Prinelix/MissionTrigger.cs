/*
 * Base for mission triggers: subclasses call OnTriggered, which raises the C# Triggered event only
 * while the trigger is enabled and the serialized UnityEvent every time. A trigger starts disabled
 * unless it is flagged to enable itself in Awake, and OnDestroy removes all listeners from both
 * events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
    public abstract class MissionTrigger : MonoBehaviour
    {
        public bool Enabled { get; protected set; } = false;
        public event Action Triggered;
        [SerializeField]
        protected UnityEvent _triggered;
        [SerializeField]
        private bool _enableOnStart = false;

        private void Awake()
        {
            if(_enableOnStart)
            {
                // Enable is virtual, so a subclass override runs here during Awake.
                Enable();
            }
        }

        protected virtual void OnDestroy()
        {
            _triggered.RemoveAllListeners();
            Triggered = null;
        }

        protected virtual void OnTriggered()
        {
            if (Enabled && Triggered != null) Triggered();
            _triggered?.Invoke();
        }

        public virtual void Enable()
        {
            Enabled = true;
        }

        public virtual void Disable()
        {
            Enabled = false;
        }
    }

    public class ProximityMissionTrigger : MissionTrigger
    {
        #region Unity Events
        private void Update()
        {
        }
        #endregion
    }
}
