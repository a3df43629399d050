/*
 * Runs the player's wrist watch. SetPlayer subscribes to the arm and effect events, and Initialize
 * wires a 2D view, whose camera texture feeds the 3D screen view. Showing the left arm calls Show,
 * which switches input to the watch maps, refreshes every reading and restarts the warning timer.
 * Update runs CheckWarning, which raises low or critical health events at intervals that shorten
 * as health falls. SetPlayer must run before Show, Hide or Update, because they use _player.
 */
using UnityEngine;
using UnityEngine.Events;
using Prinelix.UI;

namespace Prinelix
{
	public class WatchController : MonoBehaviour, INeedPlayerComponent
	{
		[SerializeField]
		private WatchViewAdapterBase _2dView;
		[SerializeField]
		private WatchScreenViewAdapterBase _3dView;

		public IPlayer Player => _player;

		/// <summary>
		/// OnDestroy removes these subscriptions.
		/// </summary>
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_player.Character.ShowLeftArm += PlayerCharacter_ShowLeftArm;
			_player.Character.HideLeftArm += PlayerCharacter_HideLeftArm;
			_player.Statistics.PlayerEffectApplied += PlayerStatistics_PlayerEffectApplied;
		}

		public void Initialize(WatchViewAdapterBase watchView, WatchScreenViewAdapterBase watchScreenView)
		{
			_2dView = watchView;
			_3dView = watchScreenView;

			// Null adapters replace missing views, so ViewsLoaded holds after Initialize.
			if (_2dView == null)
			{
				_2dView = NullWatchViewAdapter.Instance;
				Debug.LogError("Watch:: No 2D view found!");
			}

			if (_3dView == null)
			{
				_3dView = NullWatchScreenViewAdapterBase.Instance;
				Debug.LogError("Watch:: No 3D view found!");
			}

			_2dView.SetController(this);
			_2dView.SetWatchMode(0);
			_2dView.ShowView += WatchViewAdapterBase_ShowView;
			_2dView.HideView += WatchViewAdapterBase_HideView;
			_3dView.SetWatchTexture(_2dView.Camera.targetTexture);
			_3dView.SetBacklight(false);

			Atmosphere.Instance.SunsetEvent += Atmosphere_SunsetEvent;
			// Called once right away so the backlight matches the current time of day.
			Atmosphere_SunsetEvent();
		}

		private void OnDestroy()
		{
			if (_2dView != null)
			{
				_2dView.ShowView -= WatchViewAdapterBase_ShowView;
				_2dView.HideView -= WatchViewAdapterBase_HideView;
			}

			if (_player != null)
			{
				if (_player.Character != null)
				{
					_player.Character.ShowLeftArm -= PlayerCharacter_ShowLeftArm;
					_player.Character.HideLeftArm -= PlayerCharacter_HideLeftArm;
				}

				if (_player.Statistics != null)
				{
					_player.Statistics.PlayerEffectApplied -= PlayerStatistics_PlayerEffectApplied;
				}
			}

			if (Atmosphere.Instance != null)
			{
				Atmosphere.Instance.SunsetEvent -= Atmosphere_SunsetEvent;
			}
		}

		private void Atmosphere_SunsetEvent()
		{
			if (!ViewsLoaded())
			{
				return;
			}
			// The backlight is on whenever it is not daytime.
			var backlight = !Atmosphere.Instance.DayTime;
			_3dView.SetBacklight(backlight);
		}

		private void PlayerCharacter_ShowLeftArm()
		{
			Show();
		}

		private void PlayerCharacter_HideLeftArm()
		{
			Hide();
		}

		private void PlayerStatistics_PlayerEffectApplied(PlayerEffect effect)
		{
			_onPlayerEffectApplied?.Invoke();
		}

		private void WatchViewAdapterBase_ShowView()
		{
			_onShowView?.Invoke();
		}

		private void WatchViewAdapterBase_HideView()
		{
			_onHideView?.Invoke();
		}

		private void Update()
		{
			CheckWarning();
		}

		public void Show()
		{
			if (!ViewsLoaded())
			{
				return;
			}
			// Only a call made while hidden switches input maps and raises _onShowView; later
			// calls only refresh the readings.
			if (!_2dView.Visible)
			{
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, true, ControllerMapPriority.UIWatch);
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, false, ControllerMapPriority.Default);
				_2dView.SetTemperatureUnits(Options.GeneralSettings.Temperature);
				_2dView.Show();
				_3dView.Show();
				_onShowView.Invoke();
			}

			// Makes the next CheckWarning restart with a 90 s wait.
			_delayed = true;

			// Temperature
			var celsius = _player.Movement.inWater ? AtmosphereTemperature.Instance.GetOceanTemperatureForDepth(_player.Movement.transform.position.y) : AtmosphereTemperature.Instance.ApparentTemperature;
			_2dView.SetTemperature(celsius);

			// Danger
			_2dView.SetHeatwave(AtmosphereTemperature.Instance.Heatwave);

			// UV
			string uv = Atmosphere.Instance.DayTime ? UVIndexUtility.GetFormattedUVIndex(AtmosphereTemperature.Instance.GetUVIndex()) : "NONE";
			_2dView.SetUVIndex(uv);

			// Time
			_2dView.SetClock(GameTime.GetFormattedTime());
			_2dView.SetDate(GameCalendar.Instance.GetDate());
			_2dView.SetDays(GameCalendar.Instance.DaysElapsed.ToString());

			// Stats
			_2dView.SetHealth(Mathf.Ceil(_player.Statistics.HealthPercent * 7) / 7);
			_2dView.SetHunger(Mathf.Ceil(_player.Statistics.CaloriesPercent * 7) / 7);
			_2dView.SetThirst(Mathf.Ceil(_player.Statistics.FluidsPercent * 7) / 7);
			_2dView.SetSleep(Mathf.Ceil(_player.Statistics.SleepPercent * 7) / 7);

			// Controls
			if (_player.Input.GetButtonDown(34))
			{
				_2dView.CycleWatchModeForward();
				_onWatchModeChanged?.Invoke();
			}
			else if (_player.Input.GetButtonDown(40))
			{
				_2dView.CycleWatchModeBackward();
				_onWatchModeChanged?.Invoke();
			}
		}

		public void Hide()
		{
			if (!ViewsLoaded())
			{
				return;
			}
			// Input maps are restored only if the watch was visible.
			if (_2dView.Visible)
			{
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, false, ControllerMapPriority.UIWatch);
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, true, ControllerMapPriority.Default);
				_2dView.Hide();
				_3dView.Hide();
				_onHideView.Invoke();
			}
		}

		private void CheckWarning()
		{
			// After a look at the watch, the next Update raises _onDelayNotifications and pushes
			// the next health check 90 s out.
			if (_delayed)
			{
				_onDelayNotifications?.Invoke();
				_timer = 0;
				_time = 90.0f;
				_delayed = false;
				return;
			}

			// _time starts at 0, so without a Show call the first check happens on the first
			// Update.
			_timer += Time.deltaTime;

			if (_timer < _time)
			{
				return;
			}

			// Below 4% health, critical alerts repeat every 1 s. Below 10% low alerts come every
			// 10 s, below 25% every 30 s, and otherwise a silent recheck runs after 30 s. For
			// example, 8% health gives a low alert now and the next check in 10 s.
			if (_player.Statistics.HealthPercent < 0.04f)
			{
				_onCriticalHealthNotify?.Invoke();
				_timer = 0;
				_time = 1.0f;
			}
			else if (_player.Statistics.HealthPercent < 0.1f)
			{
				_onLowHealthNotify?.Invoke();
				_timer = 0;
				_time = 10.0f;
			}
			else if (_player.Statistics.HealthPercent < 0.25f)
			{
				_onLowHealthNotify?.Invoke();
				_timer = 0;
				_time = 30.0f;
			}
			else
			{
				_timer = 0;
				_time = 30.0f;
			}
		}

		private bool ViewsLoaded()
		{
			// False only before Initialize, when a serialized view is unset.
			return _2dView != null && _3dView != null;
		}

		/// <summary>
		/// Seconds since the last check, compared against _time, the current wait.
		/// </summary>
		private float _timer;
		private float _time;
		[SerializeField]
		private UnityEvent _onShowView;
		[SerializeField]
		private UnityEvent _onHideView;
		[SerializeField]
		private UnityEvent _onWatchModeChanged;
		[SerializeField]
		private UnityEvent _onLowHealthNotify;
		[SerializeField]
		private UnityEvent _onCriticalHealthNotify;
		[SerializeField]
		private UnityEvent _onDelayNotifications;
		[SerializeField]
		private UnityEvent _onPlayerEffectApplied;
		/// <summary>
		/// Set by Show and cleared by the next CheckWarning.
		/// </summary>
		private bool _delayed;
		private IPlayer _player;
	}
}
