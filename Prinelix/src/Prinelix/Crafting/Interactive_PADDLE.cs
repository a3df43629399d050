/*
 * Paddle that can be pinned to an attaching anchor. Attach turns off physics and dragging. Only
 * for a non-kinematic anchor does it also start a per-frame coroutine that keeps the paddle on the
 * anchor. Detach fires Detached, restores dragging and stops that coroutine. Storing the paddle
 * detaches it first.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Interactive_PADDLE : InteractiveObject, IAttachable {
        [HeaderAttribute("ATTACHING"), SerializeField]
        private StaticAttachingAnchor _attachingAnchor = new StaticAttachingAnchor();
        private IAttachingAnchor _attachedAnchor;
        private CoroutineHandle _followSequence;

        public IAttachingAnchor AttachingAnchor {
            get { return _attachingAnchor; }
        }

        public bool CanAttach {
            get;
            set;
        } = true;
        public bool IsAttached {
            get;
            protected set;
        }

        public event AttachableEventHandler<IAttachable> Detached;
        /// <summary>
        /// Subscribers are cleared after firing, so each handler runs at most once and must
        /// subscribe again after the next attach.
        /// </summary>
        protected virtual void OnDetached(IAttachable sender) {
            Detached?.Invoke(sender);
            Detached = null;
        }

        public override bool Store() {
            Detach();
            return base.Store();
        }

        public virtual void Attach(IAttachingAnchor anchor) {
            // A second Attach is ignored, so Detach has to run before the paddle can move to
            // another anchor.
            if (IsAttached) {
                return;
            }

            DisablePhysics();

            CanDrag = false;
            IsAttached = true;

            _attachedAnchor = anchor;
            if (_attachedAnchor != null && !_attachedAnchor.IsKinematic()) {
                _followSequence = Timing.RunCoroutine(Follow_Sequence());
            }
        }

        public virtual void Detach() {
            if (!IsAttached) {
                return;
            }

            OnDetached(this);
            CanDrag = true;
            IsAttached = false;

            Timing.KillCoroutines(_followSequence);
            _attachedAnchor = null;
        }

        private IEnumerator<float> Follow_Sequence() {
            while (IsAttached) {
                // The paddle's own anchor supplies an offset and rotation in its local frame,
                // which are combined with the target anchor's pose every frame.
                transform.position = _attachedAnchor.GetPosition() + transform.rotation * _attachingAnchor.GetPosition();
                transform.rotation = _attachedAnchor.GetRotation() * _attachingAnchor.GetRotation();
                yield return 0f;
            }
        }

        private void OnDestroy() {
            // Stops following and drops subscribers when the object is destroyed, so neither
            // outlives it.
            Timing.KillCoroutines(_followSequence);
            Detached = null;
        }
    }
}
