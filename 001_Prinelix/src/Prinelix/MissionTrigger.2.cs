using System;
using Prinelix.UI;
using UnityEngine;

namespace Prinelix
{
	public class MissionTrigger : MonoBehaviour
	{
		public event Action Triggered;
		/// <summary>
		/// While disabled, Triggered is swallowed rather than queued.
		/// </summary>
		public virtual void OnTriggered() { if (Enabled) if (Triggered != null) Triggered(); }
		protected bool Enabled { get; set; } = true;

		#region Unity Events
		protected virtual void OnDestroy()
		{
			Triggered = null;
		}
		#endregion

		public virtual void Enable() { Enabled = true; }
		public virtual void Disable() { Enabled = false; }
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
