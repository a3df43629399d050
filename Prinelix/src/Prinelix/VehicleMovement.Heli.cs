/*
 * Flies a helicopter through its Rigidbody. Update reads the altitude buttons, checks the water
 * height from a Ceto wave query, and steps the engine spool, vertical thrust, blade visuals and
 * HUD compass. Move uses fixed-step timing to turn throttle and steering into pitch, yaw and roll
 * targets and into forces, each scaled by _engineValue. Because _engineValue ramps up while the
 * helicopter is operated and down afterwards, thrust and blade visibility fade with it. Above 10
 * units of height, periodic turbulence forces a tilt and raises the Turbulence event.
 */
using System.Collections.Generic;
using UnityEngine;
using Ceto;

namespace Prinelix
{
	public class HelicopterVehicleMovement : VehicleMovementBase, IQueryWaves
	{
		[SerializeField]
		private Transform[] _blades;
		[SerializeField]
		private Transform _bladesGroup;
		[SerializeField]
		private MeshRenderer _bladesTransRenderer;
		[SerializeField]
		private MeshRenderer _bladesRenderer;
		[SerializeField]
		private Transform MainMotor;
		[SerializeField]
		private Transform SubMotor;
		#region
		/// <summary>
		/// Thrust scale for lift and side forces; MotorVelocityContorl also divides the weight by
		/// it to find the hover value.
		/// </summary>
		private float _climbRate = 75f;
		private float _speedForward = 60f;
		/// <summary>
		/// Lift factor kept in [-0.5, 1] by MotorVelocityContorl.
		/// </summary>
		private float _verticalVelocity;
		private float _altitudeInput;
		private float _pitch;
		private float _forwardSpeed;
		private float _yaw;
		private float _roll;
		private float _sideSpeed;
		/// <summary>
		/// Engine spool level, nominally 0 to 1, set by EngineControl.
		/// </summary>
		private float _engineValue;
		private WaveQuery _waveQuery = new WaveQuery();
		private bool _underWater;
		#endregion

		#region HUD
		[Header("[HUD]")]
		[SerializeField]
		private Transform HUD_FuelNeedle;
		[SerializeField]
		private Transform HUD_Compass;
		#endregion

		#region turbulence
		private float _turbTimer;
		/// <summary>
		/// Airborne seconds before the next turbulence. The first threshold is 25, and later ones
		/// come from the integer Random.Range(15, 40), so they fall between 15 and 39.
		/// </summary>
		private float _lastTurbTimer = 25f;
		/// <summary>
		/// Starts at 0, so the first time the timer passes 25 the reset branch runs without
		/// shaking.
		/// </summary>
		private float _turbDuration;
		private bool _turbDirection;
		#endregion

		/// <summary>
		/// Update and IsOverturned read this query's result.height as the local water height.
		/// </summary>
		IEnumerable<WaveQuery> IQueryWaves.WaveQueries => new[] { _waveQuery };

		public event System.Action Turbulence;

		protected virtual void OnTurbulence()
		{
			Turbulence?.Invoke();
		}

		private void Awake()
		{
			_waveQuery = new WaveQuery(transform.position.x, transform.position.z);
			// Starts the blade materials invisible. sharedMaterial changes the material for every
			// renderer that shares it.
			_bladesTransRenderer.sharedMaterial.color = new Color(0f, 0f, 0f, 0f);
			_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", 0f);
		}

		private void Start()
		{
			// Registers with the buoyancy manager if one exists; OnDestroy removes it again.
			Singleton<BuoyancyManager>.Instance?.Add(this);
		}

		protected override void OnDestroy()
		{
			Singleton<BuoyancyManager>.Instance?.Remove(this);
			// Drops all Turbulence subscribers.
			Turbulence = null;
			base.OnDestroy();
		}

		/// <inheritdoc />
		protected override float GetHorizontalInput()
		{
			return base.GetHorizontalInput();
		}

		/// <inheritdoc />
		protected override float GetVerticalInput()
		{
			return base.GetVerticalInput();
		}

		private float GetAltitudeInput()
		{
			// Button 58 gives -1 and takes priority over button 57 (+1); if neither is held, the
			// result is 0.
			return Operator.Input.GetButton(58) ? -1 
				: Operator.Input.GetButton(57) ? 1 
				: 0;
		}

		public override float GetEngineLoad()
		{
			// Half of the load comes from the engine spool; while operated, positive lift adds up
			// to another half. For example, engine 1 and lift 0.6 give 0.5 + 0.3 = 0.8.
			var engineLoad = _engineValue * 0.5f;
			if (Operating)
			{
				engineLoad += Mathf.Clamp01(_verticalVelocity) * 0.5f;
			}
			return engineLoad;
		}

		public override bool EngineIsRunning()
		{
			return _engineValue > 0;
		}

		private void Update()
		{
			if (Operating)
			{
				// Outside operation the last value stays, including one set by MotorTurbulence.
				_altitudeInput = GetAltitudeInput();
			}

			_waveQuery.posX = transform.position.x;
			_waveQuery.posZ = transform.position.z;
			_underWater = transform.position.y < _waveQuery.result.height;
			// Move sets drag to 2 each time it runs, overwriting this value.
			if (transform.position.y < 0)
			{
				Rigidbody.drag = 50.0f;
			}
			else
			{
				Rigidbody.drag = 0.0f;
			}

			if (Operating)
			{
				Operator.PlayerCamera.MouseLook.ClampViewToPosUpdate(OperatingPosition.forward, 90f, 0);
			}

			MotorRotateControl();
			MotorVelocityContorl();
			EngineControl();
			Update_HUD();
		}

		public override void Move()
		{
			float inputForward = Throttle;
			float inputTurn = Steering;
			// Steering drives both yaw and sideways roll and drift.
			float inputSide = Steering;

			if (!Mathf.Approximately(inputForward, 0f))
			{
				// Full throttle adds 60 degrees of pitch per second, capped at ±20, and gives a
				// forward speed of 60.
				_pitch += inputForward * Time.fixedDeltaTime * 60f;
				_pitch = Mathf.Clamp(_pitch, -20f, 20f);
				_forwardSpeed = inputForward * _speedForward;
			}
			else
			{
				_pitch = Mathf.Lerp(_pitch, 0f, Time.fixedDeltaTime * 3f);
				_forwardSpeed = 0f;
			}

			_yaw += inputTurn * Time.fixedDeltaTime * 60f;

			if (!Mathf.Approximately(inputSide, 0f))
			{
				_roll += -inputSide * Time.fixedDeltaTime * 60f;
				_roll = Mathf.Clamp(_roll, -20f, 20f);
				_sideSpeed = inputSide * 7f;
			}
			else
			{
				// Idle sway: PingPong(t*10, 10) - 5 swings the roll target between -5 and 5
				// degrees, with a full cycle every 2 seconds.
				var hoveringRollFactor = Mathf.PingPong(Time.time * 10f, 10f) - 5f;
				_roll = Mathf.Lerp(_roll, hoveringRollFactor, Time.fixedDeltaTime * 3f);
				_sideSpeed = 0;
			}

			MotorTurbulence();

			Rigidbody.rotation = Quaternion.Slerp(Rigidbody.rotation, Quaternion.Euler(_pitch, _yaw, _roll), Time.fixedDeltaTime * 1.5f);
			// Lift is 75 × lift factor × engine, so full engine gives 75 at factor 1 and -37.5 at
			// -0.5.
			Rigidbody.AddRelativeForce(Vector3.up * _climbRate * _verticalVelocity * _engineValue);
			Rigidbody.AddRelativeForce(Vector3.right * _sideSpeed * _engineValue);
			// Side and forward motion each add a third of their speed as world-up force; for
			// example, forward speed 60 adds 20.
			Rigidbody.AddForce(Vector3.up * Mathf.Abs(_sideSpeed * 0.33f) * _engineValue);
			Rigidbody.AddRelativeForce(Vector3.forward * _forwardSpeed * _engineValue);
			Rigidbody.AddForce(Vector3.up * Mathf.Abs(_forwardSpeed * 0.33f) * _engineValue);
			Rigidbody.drag = 2.0f;

			ClampAltitude();

			OnUsing();

			Operator.Movement.transform.position = OperatingPosition.position;
		}

		private void ClampAltitude()
		{
			// Underwater, lift is added again without engine scaling. Above 75 units it is
			// subtracted instead, so at full engine and factor 1 the net lift is 75 - 75 = 0.
			if (_underWater)
			{
				Rigidbody.AddRelativeForce(Vector3.up * _climbRate * _verticalVelocity);
			}
			else if (Rigidbody.position.y > 75f)
			{
				Rigidbody.AddRelativeForce(-Vector3.up * _climbRate * _verticalVelocity);
			}
		}

		public override bool IsOverturned()
		{
			// Also reports overturned when sunk more than 2 units below the wave height.
			var high = transform.position.y < _waveQuery.result.height - 2f;
			var overturned = base.IsOverturned() || high;
			return overturned;
		}

		public void MotorVelocityContorl()
		{
			if (!Operating)
				return;

			// Hover factor is the weight divided by 75. With mass 5 and gravity -9.81 it is 49.05
			// / 75 ≈ 0.654, which balances weight at full engine.
			var downForce = Mathf.Abs(Rigidbody.mass * Physics.gravity.y) / _climbRate;
			// Bob term oscillating between -0.4 and 0.4.
			var downThrustValue = Mathf.PingPong(Time.time * 0.75f, 0.8f) - 0.4f;

			if (_altitudeInput == 0)
			{
				// Lerp     从start到end，t为系数用来衡量两者之差
				_verticalVelocity = Mathf.Lerp(_verticalVelocity, downThrustValue + downForce, Time.deltaTime);
			}
			else
			{
				// Each Update with a key held changes the factor by -0.05 when descending and +0.1
				// when climbing.
				if (_altitudeInput < 0f)
					_verticalVelocity += _altitudeInput * 0.05f;
				else
					_verticalVelocity += _altitudeInput * 0.1f;
			}

			if (_verticalVelocity > 1f)
			{
				_verticalVelocity = 1f;
			}
			else if (_verticalVelocity < -0.5f)
			{
				_verticalVelocity = -0.5f;
			}
		}

		public void MotorRotateControl()
		{
			if (_engineValue > 0f)
			{
				if (!_bladesGroup.gameObject.activeSelf)
				{
					_bladesGroup.gameObject.SetActive(true);
				}

				// Full engine turns the motors 2000 degrees per second; the whole blade group
				// turns at a tenth of that.
				var rotSpeed = 2000.0f * _engineValue * Time.deltaTime;
				MainMotor.transform.Rotate(0, rotSpeed, 0);
				SubMotor.transform.Rotate(0, 0, rotSpeed);
				_bladesGroup.transform.Rotate(0, rotSpeed * 0.1f, 0);

				_bladesTransRenderer.sharedMaterial.color = new Color(0f, 0f, 0f, _engineValue);
				_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", _engineValue);

				for (var i = 0; i < _blades.Length; i++)
				{
					// Each blade wobbles ±10 degrees at a rate that grows with its index. Index 0
					// gets rate 0 and stays at -10.
					_blades[i].transform.localRotation = Quaternion.Euler(new Vector3(0f, (Mathf.PingPong(Time.time * (35 * (i * 0.3f)), 20f) - 10f), 0f));
				}

			}
			else
			{
				if (_bladesGroup.gameObject.activeSelf)
				{
					_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", 0.0f);
					_bladesGroup.gameObject.SetActive(false);
				}
			}
		}

		public void EngineControl()
		{
			if (Operating)
			{
				// Spools up at 0.25 per second (4 s from stop to full) while operated, and down at
				// 0.12 per second (about 8.3 s) otherwise.
				if (_engineValue < 1)
				{
					_engineValue = _engineValue += Time.deltaTime * 0.25f;
				}
				else
				{
					_engineValue = 1;
				}
			}
			else
			{
				if (_engineValue > 0)
				{
					_engineValue -= Time.deltaTime * 0.12f;
				}
				else
				{
					_engineValue = 0;
				}
			}
		}

		private void MotorTurbulence()
		{
			// The timer only advances above 10 units of height.
			if (transform.position.y > 10f)
			{
				_turbTimer += Time.deltaTime;
			}

			if (_turbTimer > _lastTurbTimer)
			{
				// Once past the threshold, shaking lasts _turbDuration seconds. After that, a new
				// gap, duration and direction are drawn and the timer restarts.
				if (_turbTimer > (_lastTurbTimer + _turbDuration))
				{
					_lastTurbTimer = Random.Range(15, 40);
					_turbDuration = Random.Range(0.5f, 2f);
					_turbTimer = 0;
					_turbDirection = !_turbDirection;
				}
				else
				{
					// Forces a tilt and an altitude push. The event is raised on every Move call
					// during the episode.
					_pitch = _turbDirection ? -20f : 20f;
					_roll = _turbDirection ? -20 : 20;
					_altitudeInput = _turbDirection ? -0.25f : 0.25f;

					OnTurbulence();
				}

			}
		}

		private void Update_HUD()
		{
			// Eases the compass toward the fixed world direction (-60, 0, -20), then keeps only
			// its local yaw so it stays flat.
			var compas = new Vector3(-60, 0, -20);
			var _speedAlign = 3f;
			HUD_Compass.rotation = Quaternion.Lerp(HUD_Compass.rotation, Quaternion.LookRotation(compas.normalized), Time.deltaTime * _speedAlign);
			HUD_Compass.localRotation = Quaternion.Euler(new Vector3(0, HUD_Compass.localEulerAngles.y, 0));
		}
	}
}
