/*
 * Runs one placed mission from marker to reward. After a custom map loads and level loading
 * finishes, it spawns a marker and then, through Initialize, a trigger under itself. Triggering
 * raises MissionShow. An outside accept call disables the trigger and asks the asset loader to
 * load; the LoadedGoal callback stores the goal and the Loaded callback starts the mission. A
 * once-per-second poll then measures the player against the goal, raising proximity events nearby
 * and failing the mission when the player strays too far. Completion grants the rewards and is
 * persisted through Save and Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Prinelix;
using Prinelix.Events;
using Prinelix.Terrain;
using Prinelix.Rendering;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.UI;

namespace Prinelix
{
	public class MissionControllerBase : SaveablePrefab, IMissionEventBroadcaster, IMissionDetailsProvider, IGenerateBillboardableObjects
	{
		/// <summary>
		/// Within this distance of the goal, the poll tracks proximity. Beyond it, the poll checks
		/// the unload distance instead.
		/// </summary>
		private const float LOAD_DISTANCE = 30.0f;
		private const float PROXIMITY_DISTANCE = 15.0f;
		/// <summary>
		/// This distance is measured on the XZ plane only, against the current zone's world
		/// position rather than the goal.
		/// </summary>
		private const float UNLOAD_DISTANCE = 283.5f;

		[SerializeField] private MissionAssetLoader _missionAssetLoader = null;
		[SerializeField] private MissionTrigger _missionTriggerPrefab = null;
		[SerializeField] private Transform _missionTriggerPosition = null;
		[SerializeField] private GameObject _missionMarkerPrefab = null;
		[SerializeField] private Transform _missionMarkerPosition = null;
		[SerializeField] private MissionData _missionData = null;

		private MissionTrigger _missionTrigger = null;
		private GameObject _missionMarker = null;
		private Transform _player = null;
		/// <summary>
		/// True from StartMission until EndMission. CompleteMission and FailMission do nothing
		/// outside this window.
		/// </summary>
		private bool _missionActivated = false;
		private bool _missionCompleted = false;
		/// <summary>
		/// Records which side of PROXIMITY_DISTANCE the player was last seen on, so each proximity
		/// event fires once per crossing.
		/// </summary>
		private bool _inProximity = false;

		public IMissionData MissionData { get { return _missionData; } }
		public IMissionGoal MissionGoal { get; set; }

		// Mission events.
		public event Action<IMissionDetailsProvider> MissionShow;
		protected virtual void OnMissionShow(IMissionDetailsProvider missionDetailsProvider) { if (MissionShow != null) MissionShow(missionDetailsProvider); }

		public event Action<IMissionDetailsProvider> MissionStarted;
		protected virtual void OnMissionStarted(IMissionDetailsProvider missionDetailsProvider) { if (MissionStarted != null) MissionStarted(missionDetailsProvider); }

		public event Action<IMissionDetailsProvider> MissionCompleted;
		protected virtual void OnMissionCompleted(IMissionDetailsProvider missionDetailsProvider) { if (MissionCompleted != null) MissionCompleted(missionDetailsProvider); }

		public event Action MissionFailed;
		protected virtual void OnMissionFailed() { if (MissionFailed != null) MissionFailed(); }

		public event Action MissionEnded;
		protected virtual void OnMissionEnded() { if (MissionEnded != null) MissionEnded(); }

		public event Action EnteredMissionProximity;
		protected virtual void OnEnteredMissionProximity() { if (EnteredMissionProximity != null) EnteredMissionProximity(); }

		public event Action LeftMissionProximity;
		protected virtual void OnLeftMissionProximity() { if (LeftMissionProximity != null) LeftMissionProximity(); }

		#region Unity Events
		public override void OnCustomMapLoaded()
		{
			base.OnCustomMapLoaded();

			StartCoroutine(OnCustomMapLoaded_Sequence());
		}
		#endregion
		#region Event Handlers
		private IEnumerator OnCustomMapLoaded_Sequence()
		{
			// Wait for level load.
			while (LevelLoader.IsLoading)
				yield return null;

			CreateMarker();

			// An instance restored from a save runs Initialize from Load instead; ZoneLoader calls
			// one or the other.
			Initialize();
		}

		private void Initialize()
		{
			StartCoroutine(Initialize_Sequence());
		}

		private IEnumerator Initialize_Sequence()
		{
			// Asset Loader events.
			_missionAssetLoader.Loaded += MissionAssetLoader_Loaded;
			_missionAssetLoader.LoadedGoal += MissionAssetLoader_LoadedGoal;
			_missionAssetLoader.LoadFailed += MissionAssetLoader_LoadFailed;

			// Wait for level load.
			while (LevelLoader.IsLoading)
				yield return null;

			_missionTrigger = Instantiate(_missionTriggerPrefab);
			_missionTrigger.transform.SetParent(transform, false);
			_missionTrigger.transform.position = _missionTriggerPosition.position;
			_missionTrigger.transform.rotation = _missionTriggerPosition.rotation;
			_missionTrigger.Triggered += MissionTrigger_Triggered;

			// A completed mission keeps its marker and a disabled trigger, but it never looks up
			// the player or starts polling.
			if (_missionCompleted)
			{
				_missionTrigger.Disable();
				yield break;
			}

			_player = PlayerRegistry.LocalPlayer.transform;

			// The method is named by string, so renaming PollActivation silently stops polling.
			// The first call runs immediately, then repeats every second.
			InvokeRepeating("PollActivation", 0, 1f);
		}
		#endregion

		#region Generate Billboardable Objects
		IList<BillboardGeneratedObject> IGenerateBillboardableObjects.GenerateBillboardableObjects(Vector3 position, Quaternion rotation)
		{
			var generatedObjects = new List<BillboardGeneratedObject>();

			// Passing true includes LOD controllers on inactive children. Each controller found
			// becomes one billboard entry, and all entries share the same position and rotation.
			var lodControllerInChildren = _missionMarkerPrefab.GetComponentsInChildren<global::Prinelix.Rendering.LodController>(true);
			foreach (var billboardable in lodControllerInChildren)
			{
				var generatedObject = new BillboardGeneratedObject();
				// The marker offset is rotated by the given rotation and added to the given position.
				generatedObject.Position = position + rotation * _missionMarkerPosition.position;
				generatedObject.Rotation = rotation * _missionMarkerPosition.rotation;
				generatedObject.BillboardController = billboardable;
				generatedObjects.Add(generatedObject);
			}

			return generatedObjects;
		}
		#endregion

		private void CreateMarker()
		{
			_missionMarker = Instantiate(_missionMarkerPrefab);
			_missionMarker.transform.SetParent(transform, false);
			_missionMarker.transform.position = _missionMarkerPosition.position;
			_missionMarker.transform.rotation = _missionMarkerPosition.rotation;
		}

		private void OnDestroy()
		{
			MissionShow = null;
			MissionStarted = null;
			MissionCompleted = null;
			MissionFailed = null;
			MissionEnded = null;
			EnteredMissionProximity = null;
			LeftMissionProximity = null;
		}

		private void PollActivation()
		{
			if (_missionCompleted)
			{
				CancelInvoke("PollActivation");
				return;
			}

			if (!_missionActivated || MissionGoal == null)
				return;

			// Worked cases: at 20 units from the goal, only a player who was in proximity triggers
			// LeftMissionProximity. At exactly 15 units, neither branch fires. At 40 units, the
			// unload check runs instead.
			var dist = Vector3.Distance(_player.position, MissionGoal.Location);
			if (dist < LOAD_DISTANCE)
			{
				if (!_inProximity && dist < PROXIMITY_DISTANCE)
				{
					OnEnteredMissionProximity();
					_inProximity = true;
				}
				else if (_inProximity && dist > PROXIMITY_DISTANCE)
				{
					OnLeftMissionProximity();
					_inProximity = false;
				}
			}
			else
			{
				// Falls back to this object's own position when no StrandedWorld singleton exists.
				var worldPosition = Singleton<StrandedWorld>.Instance ? 
					Singleton<StrandedWorld>.Instance.CurrentZone.WorldPosition : transform.position;
				var xzDist = Vector3Tools.DistanceOnAxis(_player.position, worldPosition, Vector3Tools.xz);
				if (xzDist > UNLOAD_DISTANCE)
				{
					FailMission();
				}
			}
		}

		private void MissionTrigger_Triggered()
		{
			OnMissionShow(this);
		}

		/// <summary>
		/// Public entry point for whatever accepts the mission. Disabling the trigger first keeps
		/// MissionShow from being raised again while the assets load.
		/// </summary>
		public void MissionAccepter_MissionAccepted()
		{
			_missionTrigger.Disable();
			_missionAssetLoader.Load();
		}

		private void MissionAssetLoader_LoadedGoal(IMissionGoal goal)
		{
			MissionGoal = goal;
			MissionGoal.Completed += MissionGoal_Completed;
		}

		private void MissionAssetLoader_Loaded()
		{
			StartMission();
		}

		private void MissionAssetLoader_LoadFailed()
		{
			EventManager.RaiseEvent(new NewNotificationEvent("Could not start mission.\nFailed to load mission assets.", 7));
		}

		protected virtual void StartMission()
		{
			// Listeners of MissionStarted run before the flag is set, so a FailMission or
			// CompleteMission call made from one of them is ignored.
			OnMissionStarted(this);

			_missionActivated = true;
		}

		private void MissionGoal_Completed()
		{
			CompleteMission();
		}

		protected virtual void CompleteMission()
		{
			if (!_missionActivated)
				return;

			// The completed flag is set before the rewards and the event run. EndMission then
			// clears activation, so a second Completed signal from the goal grants nothing.
			_missionCompleted = true;
			MissionData.RewardProvider.DoRewards();
			OnMissionCompleted(this);
			EndMission();
		}

		protected virtual void FailMission()
		{
			// Ignore failing if mission isn't activated.
			if (!_missionActivated)
				return;

			OnMissionFailed();
			EndMission();

			// Assets are unloaded so that a later accept loads them afresh. _missionCompleted
			// stays false, so polling continues.
			_missionAssetLoader.UnloadAndDestroyAssets();

			// Mission can be retried.
			_missionTrigger.Enable();
		}

		protected virtual void EndMission()
		{
			_missionActivated = false;

			OnMissionEnded();
		}

		public override JObject Save()
		{
			var result = base.Save();

			var transformJObject = JSerializer.Serialize(transform);
			// The keys are Transform's type name and a fixed string. Load reads back the same two
			// keys, so both methods must change together.
			result.AddField(typeof(Transform).Name, transformJObject);
			result.AddField("MissionCompleted", _missionCompleted);

			return result;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			var transformJObject = data.GetField(typeof(Transform).Name);
			JSerializer.DeserializeInto(transformJObject, transform);

			var missionCompletedJObject = data.GetField("MissionCompleted");
			_missionCompleted = missionCompletedJObject.GetValue<bool>();

			// Initialization for a restored instance starts here, after the completed flag is
			// known, so a completed mission gets its trigger disabled.
			Initialize();
		}
	}
}
