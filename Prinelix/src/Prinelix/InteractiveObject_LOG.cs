/*
 * Links log pieces into a vertical chain, holding references to the logs above and below and a
 * FixedJoint from each log to the one above. Collision toggles spread to both neighbours, and
 * damage sprays wood chips. Destroy only destroys a log that has no links. A linked log instead
 * regains full health and breaks one link, after which each affected log checks whether it is now
 * free and, if so, becomes a plain Log. Save writes the neighbours' reference IDs, and Load
 * rebuilds the links in deferred callbacks.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_LOG : InteractiveObject
	{
		/// <summary>
		/// The joint from this log to the log above. The palm and load code connect it to the above
		/// log's rigidbody.
		/// </summary>
		private FixedJoint _fixedJoint = null;
		private InteractiveObject_LOG _connectedAboveLog = null;
		private InteractiveObject_LOG _connectedBelowLog = null;

		/// <summary>
		/// The getter falls back to GetComponent when the field is unset, so a joint already on the
		/// object is still found.
		/// </summary>
		public FixedJoint FixedJoint
		{
			protected get
			{
				if (!_fixedJoint)
					_fixedJoint = GetComponent<FixedJoint>();
				return _fixedJoint;
			}
			set { _fixedJoint = value; }
		}
		/// <summary>
		/// Setter only. Other logs clear it when they break their link to this one.
		/// </summary>
		public InteractiveObject_LOG ConnectedAboveLog { set { _connectedAboveLog = value; } }
		public InteractiveObject_LOG ConnectedBelowLog
		{
			get { return _connectedBelowLog; }
			set { _connectedBelowLog = value; }
		}

		/// <summary>
		/// Also ignores collisions between the given collider and every collider of both direct
		/// neighbours. Logs further along the chain are not affected.
		/// </summary>
		public override void DisableCollisionsWithCollider(Collider collider)
		{
			base.DisableCollisionsWithCollider(collider);

			if (_connectedAboveLog)
			{
				for (int i = 0; i < _connectedAboveLog.AllColliders.Length; ++i)
				{
					Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, true);
				}
			}
			if (_connectedBelowLog)
			{
				for (int i = 0; i < _connectedBelowLog.AllColliders.Length; ++i)
				{
					Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider, true);
				}
			}
		}

		/// <summary>
		/// Mirrors DisableCollisionsWithCollider and re-enables the same neighbour pairs.
		/// </summary>
		public override void EnableCollisionsWithCollider(Collider collider)
		{
			base.EnableCollisionsWithCollider(collider);
			if (_connectedAboveLog)
			{
				for (int i = 0; i < _connectedAboveLog.AllColliders.Length; ++i)
				{
					Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, false);
				}
			}
			if (_connectedBelowLog)
			{
				for (int i = 0; i < _connectedBelowLog.AllColliders.Length; ++i)
				{
					Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider, false);
				}
			}
		}

		/// <summary>
		/// Wood chips start one unit along the log's up axis when it holds a joint to a log above,
		/// and at its origin otherwise.
		/// </summary>
		public override void Damage(float damage)
		{
			//Assumes the root object of the partical component is at the position we
			//desire to emit it from
			Vector3 partPos = _fixedJoint ? transform.position + (transform.up * 1f) : transform.position;

			ParticleManager.CreateParticle(
				ParticleManager.Instance.woodChips,
				partPos);
			base.Damage(damage);
		}

		/// <summary>
		/// Example with stacked logs A, B and C, where B is destroyed repeatedly. The first call
		/// breaks B's link to C, which frees C. The second call breaks B's link to A, which frees
		/// both A and B. Only the third call reaches base.Destroy.
		/// </summary>
		public override void Destroy()
		{
			if (!_connectedAboveLog && !_connectedBelowLog)
			{
				base.Destroy();
			}
			else
			{
				HealthPoints = OriginalHealthPoints;
			}
			// Only one link is broken per call, and the link above is checked first.
			if (_connectedAboveLog)
			{
				if (_connectedAboveLog.ConnectedBelowLog)
				{
					_connectedAboveLog.ConnectedBelowLog = null;
				}
				// The joint between this log and the above log lives on this log.
				if (_fixedJoint)
				{
					BravaNia.Destroy(_fixedJoint);
				}
				_connectedAboveLog.CheckSeperated();
				_connectedAboveLog = null;
			}
			else if (_connectedBelowLog)
			{
				// The joint between the below log and this one lives on the below log, so that
				// joint is the one removed.
				if (_connectedBelowLog._fixedJoint)
				{
					BravaNia.Destroy(_connectedBelowLog._fixedJoint);
				}
				_connectedBelowLog.ConnectedAboveLog = null;
				_connectedBelowLog.CheckSeperated();
				_connectedBelowLog = null;
			}
			// This log becomes separated only once both of its links are gone.
			CheckSeperated();
		}

		public void CheckSeperated()
		{
			if (!_connectedAboveLog && !_connectedBelowLog)
			{
				BecomeSeperatedLog();
			}
		}

		/// <summary>
		/// Turns the log into a standalone piece: it is named Log, restored to full health, and
		/// left with no links.
		/// </summary>
		private void BecomeSeperatedLog()
		{
			DisplayName = "Log";
			HealthPoints = OriginalHealthPoints;
			if (_connectedBelowLog)
			{
				if (_connectedBelowLog._fixedJoint)
				{
					BravaNia.Destroy(_connectedBelowLog.FixedJoint);
				}
				_connectedBelowLog.ConnectedAboveLog = null;
			}
			_connectedAboveLog = null;
			_connectedBelowLog = null;
		}

		public override JObject Save()
		{
			JObject json = base.Save();

			//If we have a connected log either above or below record references to them
			if (_connectedAboveLog)
			{
				json.AddField(
					"ConnectedAboveLog",
					JSerializer.Serialize(_connectedAboveLog.ReferenceId));
			}
			if (_connectedBelowLog)
			{
				json.AddField(
					"ConnectedBelowLog",
					JSerializer.Serialize(_connectedBelowLog.ReferenceId));
			}

			return json;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			//Have to have this call in a delegate wich is pushed onto the
			//DeferredLoad stack, otherwise it will happen instantly and find
			//nothing, because the connectedlog wont have loaded yet
			JObject connectedAboveLogData = data.GetField("ConnectedAboveLog");
			// A missing field skips the link, so a log saved without neighbours loads as unlinked.
			if (connectedAboveLogData)
			{
				string connectedAboveLogId = connectedAboveLogData.GetValue<string>();
				LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
				{
					InteractiveObject_LOG aboveLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_LOG>(connectedAboveLogId);

					if (aboveLog)
					{
						_connectedAboveLog = aboveLog;
						//FixedJoin this log to above so logs recreate fixed joints

						_fixedJoint = gameObject.AddComponent<FixedJoint>();
						_fixedJoint.connectedBody = _connectedAboveLog.rigidbody;
					}
					else
					{
						Debug.LogError("InteractiveObject_LOG::LoadLevel:: Error finding above log.");
					}
				});
			}

			JObject connectedBelowLogData = data.GetField("ConnectedBelowLog");
			if (connectedBelowLogData)
			{
				string connectedBelowLogId = connectedBelowLogData.GetValue<string>();
				LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
				{
					InteractiveObject_LOG belowLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_LOG>(connectedBelowLogId);

					if (belowLog)
					{
						// Only the reference is restored here. The joint between the two logs is
						// recreated by the below log's own above-link callback.
						_connectedBelowLog = belowLog;
					}
					else
					{
						Debug.LogError("InteractiveObject_LOG::LoadLevel:: Error finding below log.");
					}
				});
			}
		}
	}
}
