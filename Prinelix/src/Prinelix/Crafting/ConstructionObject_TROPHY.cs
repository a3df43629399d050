/*
 * Makes a construction object attachable to an anchor: Attach only sets IsAttached and turns
 * physics off, while Detach clears the flag and fires Detached. Storing the object detaches it
 * first, so listeners hear of the detach before the base store runs.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_TROPHY : ConstructionObject, IAttachable
    {
        [Header("ATTACHING")]
        [SerializeField]
        private bool _canAttach;

        [SerializeField]
        private StaticAttachingAnchor _attachingAnchor;

        #region IAttachable Members

        public bool CanAttach { get { return _canAttach; } set { _canAttach = value; } }

        public bool IsAttached { get; protected set; }

        public IAttachingAnchor AttachingAnchor { get => _attachingAnchor; }

        public event AttachableEventHandler<IAttachable> Detached;

        protected virtual void OnDetached(IAttachable sender)
        {
            Detached?.Invoke(sender);
            // Listeners are dropped after each firing, so a subscriber only hears one detach and
            // must subscribe again to hear the next.
            Detached = null;
        }

        #endregion

        #region Methods

        #region Overrides

        public override bool Store()
        {
            Detach();

            return base.Store();
        }

        #endregion

        #endregion

        #region IAttachable Members

        public void Attach(IAttachingAnchor anchor)
        {
            if (IsAttached) return;

            IsAttached = true;

            DisablePhysics();
        }

        public void Detach()
        {
            // Calling Detach on an object that is not attached does nothing, so Store can call it
            // every time without raising a spurious event.
            if (!IsAttached) return;

            IsAttached = false;

            OnDetached(this);
        }

        #endregion

        #region MonoBehaviour Methods

        private void OnDestroy()
        {
            Detached = null;
        }

        #endregion
    }
}
