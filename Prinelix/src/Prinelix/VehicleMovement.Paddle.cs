/*
 * Moves a paddled boat in strokes. Throttle or steering starts a stroke lasting
 * POWER_CURVE_DURATION seconds, during which force and torque are scaled by _powerCurve, sampled
 * from 0 to 1 across the stroke. OnUsing fires once at the start of each stroke.
 */
using UnityEngine;

namespace Prinelix
{
	public class PaddleVehicleMovement : VehicleMovementBase
	{
		[SerializeField]
		private float _engineForce = 2.0f;
		[SerializeField]
		private float _engineTorque = 2.0f;
		/// <summary>
		/// 2.0f
		/// </summary>
		private const float POWER_CURVE_DURATION = 2.0f;
		[SerializeField]
		// 力量曲线
		private AnimationCurve _powerCurve;
		private bool _row;
		private float _start;

		public override void Move()
		{
			// Backward throttle is ignored, but steering alone still starts a stroke that only
			// rotates the boat.
			var forward = Mathf.Clamp01(Throttle);
			var direction = transform.forward * forward;
			direction += transform.right * Steering;

			if (direction.sqrMagnitude > 0)
			{
				if (!_row)
				{
					OnUsing();
					_start = Time.time;
					_row = true;
				}

				if (_row)
				{
					// For example, 1 s into a stroke samples the curve at 0.5.
					var funcDuration = (Time.time - _start) / POWER_CURVE_DURATION;
					var actualPower = _powerCurve.Evaluate(funcDuration);
					Rigidbody.AddForce(transform.forward * forward * _engineForce * actualPower);
					Rigidbody.AddTorque(transform.up * Steering * _engineTorque * actualPower);
					// After this, the next Move call that has input starts a new stroke. Releasing
					// input mid-stroke leaves _row set, so the stroke continues by elapsed time.
					if (Time.time > (_start + POWER_CURVE_DURATION))
					{
						_row = false;
					}
				}
			}

			Operator.PlayerCamera.MouseLook.ClampViewToPosUpdate(OperatingPosition.forward, 60.0f, 0);
		}
	}
}
