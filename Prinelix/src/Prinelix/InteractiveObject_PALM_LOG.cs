/*
 * Palm log that can be linked to a log above and a log below, with each link held by a FixedJoint
 * on the lower log that connects to the upper one. Calling Destroy on a linked log resets its
 * health and breaks one link instead of removing the log. Only an unlinked log is split or
 * destroyed, or made pickable again. Collision ignoring is extended to linked logs. Links are
 * saved as reference ids and rebuilt through deferred loading.
 */
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using MEC;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Prinelix {
    public class InteractiveObject_PALM_LOG : InteractiveObject {
        [PREFAB_PROCESSOR_GetComponentAttribute, SerializeField]
        private Splitting _splitting = null;

        /// <summary>
        /// Joint on this log that is connected to the rigidbody of the log above; Load creates it
        /// this way.
        /// </summary>
        private FixedJoint _fixedJoint;
        private InteractiveObject_PALM_LOG _connectedAboveLog;
        private InteractiveObject_PALM_LOG _connectedBelowLog;

        public FixedJoint FixedJoint {
            // Falls back to any FixedJoint component on this object when the field is empty or
            // destroyed.
            protected get {
                if (!_fixedJoint) {
                    _fixedJoint = GetComponent<FixedJoint>();
                }
                return _fixedJoint;
            }
            set {
                _fixedJoint = value;
            }
        }

        /// <summary>
        /// Write-only. Destroy on the log below uses it to drop the link.
        /// </summary>
        public InteractiveObject_PALM_LOG ConnectedAboveLog {
            set {
                _connectedAboveLog = value;
            }
        }

        public InteractiveObject_PALM_LOG ConnectedBelowLog {
            get {
                return _connectedBelowLog;
            }
            set {
                _connectedBelowLog = value;
            }
        }

        public override void DisableCollisionsWithCollider(Collider collider) {
            base.DisableCollisionsWithCollider(collider);

            // A collider this log ignores is also ignored by the logs linked directly above and
            // below it, one level each way.
            if (_connectedAboveLog) {
                for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++) {
                    Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider);
                }
            }

            if (_connectedBelowLog) {
                for (int i = 0; i < _connectedBelowLog.AllColliders.Length; i++) {
                    Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider);
                }
            }
        }

        public override void EnableCollisionsWithCollider(Collider collider) {
            base.EnableCollisionsWithCollider(collider);

            if (_connectedAboveLog) {
                for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++) {
                    Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, false);
                }
            }

            if (_connectedBelowLog) {
                for (int i = 0; i < _connectedBelowLog.AllColliders.Length; i++) {
                    Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider, false);
                }
            }
        }

        public override void Damage(float damage) {
            // Particle Burst
            var burstPoint = _fixedJoint ? transform.position + transform.up * 1f : transform.position;
            ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.woodChips, burstPoint, new Vector3(0, 0, 0));

            base.Damage(damage);
        }

        public override void Destroy() {
            // An unlinked log is split when it has a Splitting component and is otherwise
            // destroyed normally.
            if (!_connectedAboveLog && !_connectedBelowLog) {
                if (_splitting != null) {
                    _splitting.Split();
                }
                else base.Destroy();

                return;
            }

            // Health is refilled so the log survives breaking a link.
            HealthPoints = OriginalHealthPoints;

            // Only one link breaks per call, the upper one first. For example, the middle log of
            // three first loses its link above and stays attached below; a second Destroy frees
            // it.
            if (_connectedAboveLog != null) {
                if (_connectedAboveLog.ConnectedBelowLog != null) {
                    _connectedAboveLog.ConnectedBelowLog = null;
                }

                // This log's joint holds it to the log above, so removing the joint separates the
                // two.
                if (_fixedJoint) {
                    _fixedJoint.Destroy();
                }

                _connectedAboveLog.CheckSeperated();
                _connectedAboveLog = null;
            }
            else if (_connectedBelowLog != null) {
                // The joint holding this pair lives on the log below, so that log's joint is the
                // one removed.
                if (_connectedBelowLog.FixedJoint) {
                    _connectedBelowLog.FixedJoint.Destroy();
                }

                _connectedBelowLog.ConnectedAboveLog = null;
                _connectedBelowLog.CheckSeperated();
                _connectedBelowLog = null;
            }

            CheckSeperated();
        }

        public void CheckSeperated() {
            if (_connectedAboveLog == null && _connectedBelowLog == null) {
                CanPickUp = true;
                HealthPoints = OriginalHealthPoints;
            }
        }

        public override JObject Save() {
            var data = base.Save();
            if (_connectedAboveLog != null) {
                // Links are stored as the partner's reference id, not as object data.
                data.AddField("ConnectedAboveLog", JSerializer.Serialize(_connectedAboveLog.ReferenceId));
            }

            if (_connectedBelowLog != null) {
                data.AddField("ConnectedBelowLog", JSerializer.Serialize(_connectedBelowLog.ReferenceId));
            }

            return data;
        }

        public override void Load(JObject data) {
            base.Load(data);

            var connectedAboveLog = data.GetField("ConnectedAboveLog");
            if (connectedAboveLog != null) {
                string connectedAboveLogData = connectedAboveLog.GetValue<string>();
                // The lookup is deferred because the partner log may not exist yet while the level
                // is loading.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    var log = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM_LOG>(connectedAboveLogData);
                    if (log != null) {
                        _connectedAboveLog = log;
                        // Recreates the joint on this log, matching the layout that Destroy
                        // expects.
                        _fixedJoint = gameObject.AddComponent<FixedJoint>();
                        _fixedJoint.connectedBody = _connectedAboveLog.rigidbody;
                    }
                    else {
                        Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding above log.");
                    }
                });
            }

            var connectedBelowLog = data.GetField("ConnectedBelowLog");
            if (connectedBelowLog != null) {
                string connectedBelowLogData = connectedBelowLog.GetValue<string>();
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    var log = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM_LOG>(connectedBelowLogData);
                    if (log != null) {
                        // No joint is made here, because the log below restores its own joint when
                        // it loads its above link.
                        _connectedBelowLog = log;
                    }
                    else {
                        Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding below log.");
                    }
                });
            }

            // Queued after the link lookups so that, if the deferred actions run in order, it sees
            // the restored links.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                if (_connectedAboveLog == null && _connectedBelowLog == null) {
                    CanPickUp = true;
                }
            });
        }
    }
}
