/*
 * Relays mission events from broadcasters to UnityEvents configured in the inspector.
 * MissionEventBroadcasterRelay is found in the scene and cached statically. Its handlers, hooked
 * to a broadcaster by ListenToBroadcaster, invoke the matching UnityEvent. When no relay exists,
 * callers get a shared NullMissionEventListener whose handlers only log errors and whose
 * UnityEvents never fire; NullObject supplies that shared instance.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
	public class NullObject<TNull>
	{
		/// <summary>
		/// Created once per closed generic type during static initialization through
		/// Activator.CreateInstance, so TNull needs a public parameterless constructor. Every
		/// caller of Instance gets the same object.
		/// </summary>
		private static readonly TNull _Instance = Activator.CreateInstance<TNull>();
		public static TNull Instance { get { return _Instance; } }
	}

	public class MissionEventBroadcasterRelay : MonoBehaviour, IMissionEventListener
	{
		#region Fields and Properties
		/// <summary>
		/// Cleared in OnDestroy, so the next lookup searches the scene again instead of returning a
		/// destroyed relay.
		/// </summary>
		private static MissionEventBroadcasterRelay _Instance = null;

		[SerializeField] private MissionDetailsUnityEvent _missionShow = null;
		[SerializeField] private MissionDetailsUnityEvent _missionStarted = null;
		[SerializeField] private MissionDetailsUnityEvent _missionCompleted = null;
		[SerializeField] private UnityEvent _missionFailed = null;
		[SerializeField] private UnityEvent _missionEnded = null;
		[SerializeField] private UnityEvent _enteredMissionProximity = null;
		[SerializeField] private UnityEvent _leftMissionProximity = null;
		#endregion

		#region Fetching Singleton
		public static IMissionEventListener GetMissionEventListener()
		{
			// Unity's overloaded == treats a destroyed component as null, so a stale cached relay
			// also leads to a new search.
			if (_Instance == null)
			{
				_Instance = FindObjectOfType<MissionEventBroadcasterRelay>();

				if (_Instance == null)
				{
					// While no relay exists, every call repeats the scene search and logs this
					// error again.
					Debug.LogError("MissionEventBroadcasterRelay::Get:: No MissionEventBroadcasterRelay found!");

					// The null listener is returned instead of null, so callers can subscribe it
					// or add UnityEvent listeners without checking.
					return NullObject<NullMissionEventListener>.Instance;
				}
			}

			return _Instance;
		}
		#endregion

		#region Mission Event Listener Implementation
		// Mission events.
		public MissionDetailsUnityEvent MissionShow { get { return _missionShow; } }
		public void MissionEventBroadcaster_MissionShow(IMissionDetailsProvider missionData)
		{
			// Each handler skips its event when that serialized field is null.
			if (_missionShow != null)
				_missionShow.Invoke(missionData);
		}

		public MissionDetailsUnityEvent MissionStarted { get { return _missionStarted; } }
		public void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData)
		{
			if (_missionStarted != null)
				_missionStarted.Invoke(missionData);
		}

		public MissionDetailsUnityEvent MissionCompleted { get { return _missionCompleted; } }
		public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData)
		{
			if (_missionCompleted != null)
				_missionCompleted.Invoke(missionData);
		}

		public UnityEvent MissionFailed { get { return _missionFailed; } }
		public void MissionEventBroadcaster_MissionFailed()
		{
			if (_missionFailed != null)
				_missionFailed.Invoke();
		}

		public UnityEvent MissionEnded { get { return _missionEnded; } }
		public void MissionEventBroadcaster_MissionEnded()
		{
			if (_missionEnded != null)
				_missionEnded.Invoke();
		}

		public UnityEvent EnteredMissionProximity { get { return _enteredMissionProximity; } }
		public void MissionEventBroadcaster_EnteredMissionProximity()
		{
			if (_enteredMissionProximity != null)
				_enteredMissionProximity.Invoke();
		}

		public UnityEvent LeftMissionProximity { get { return _leftMissionProximity; } }
		public void MissionEventBroadcaster_LeftMissionProximity()
		{
			if (_leftMissionProximity != null)
				_leftMissionProximity.Invoke();
		}
		#endregion
		private void OnDestroy()
		{
			// RemoveAllListeners clears only listeners added from code. Persistent listeners set
			// in the inspector remain.
			_missionShow.RemoveAllListeners();
			_missionStarted.RemoveAllListeners();
			_missionCompleted.RemoveAllListeners();
			_missionFailed.RemoveAllListeners();
			_missionEnded.RemoveAllListeners();
			_enteredMissionProximity.RemoveAllListeners();
			_leftMissionProximity.RemoveAllListeners();

			_Instance = null;
		}
	}

	/// <summary>
	/// Inheriting NullObject of itself makes NullObject&lt;NullMissionEventListener&gt;.Instance a
	/// single shared instance of this class.
	/// </summary>
	public class NullMissionEventListener : NullObject<NullMissionEventListener>, IMissionEventListener
	{
		// Mission events.
		public MissionDetailsUnityEvent MissionShow { get; } = new MissionDetailsUnityEvent();
		public void MissionEventBroadcaster_MissionShow(IMissionDetailsProvider missionData)
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public MissionDetailsUnityEvent MissionStarted { get; } = new MissionDetailsUnityEvent();
		public void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData)
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public MissionDetailsUnityEvent MissionCompleted { get; } = new MissionDetailsUnityEvent();
		public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData)
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public UnityEvent MissionFailed { get; } = new UnityEvent();
		public void MissionEventBroadcaster_MissionFailed()
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public UnityEvent MissionEnded { get; } = new UnityEvent();
		public void MissionEventBroadcaster_MissionEnded()
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public UnityEvent EnteredMissionProximity { get; } = new UnityEvent();
		public void MissionEventBroadcaster_EnteredMissionProximity()
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}

		public UnityEvent LeftMissionProximity { get; } = new UnityEvent();
		public void MissionEventBroadcaster_LeftMissionProximity()
		{
			Debug.LogError("NullMissionEventListener:: Not implemented.");
		}
	}

	public static class IMissionEventListenerMixins
	{
		/// <summary>
		/// Subscribing the same listener twice delivers each event twice, and each
		/// UnlistenToBroadcaster call removes one subscription.
		/// </summary>
		public static void ListenToBroadcaster(this IMissionEventListener listener, IMissionEventBroadcaster broadcaster)
		{
			broadcaster.MissionShow += listener.MissionEventBroadcaster_MissionShow;
			broadcaster.MissionStarted += listener.MissionEventBroadcaster_MissionStarted;
			broadcaster.MissionCompleted += listener.MissionEventBroadcaster_MissionCompleted;
			broadcaster.MissionFailed += listener.MissionEventBroadcaster_MissionFailed;
			broadcaster.MissionEnded += listener.MissionEventBroadcaster_MissionEnded;
			broadcaster.EnteredMissionProximity += listener.MissionEventBroadcaster_EnteredMissionProximity;
			broadcaster.LeftMissionProximity += listener.MissionEventBroadcaster_LeftMissionProximity;
		}

		public static void UnlistenToBroadcaster(this IMissionEventListener listener, IMissionEventBroadcaster broadcaster)
		{
			// Removal works because method-group delegates on the same listener compare equal to
			// the ones added in ListenToBroadcaster.
			broadcaster.MissionShow -= listener.MissionEventBroadcaster_MissionShow;
			broadcaster.MissionStarted -= listener.MissionEventBroadcaster_MissionStarted;
			broadcaster.MissionCompleted -= listener.MissionEventBroadcaster_MissionCompleted;
			broadcaster.MissionFailed -= listener.MissionEventBroadcaster_MissionFailed;
			broadcaster.MissionEnded -= listener.MissionEventBroadcaster_MissionEnded;
			broadcaster.EnteredMissionProximity -= listener.MissionEventBroadcaster_EnteredMissionProximity;
			broadcaster.LeftMissionProximity -= listener.MissionEventBroadcaster_LeftMissionProximity;
		}
	}
}
