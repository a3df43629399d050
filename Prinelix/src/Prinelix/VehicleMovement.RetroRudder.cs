/*
 * Turns a rudder boat. Steering nudges a rudder value within [-1, 1] that rotates the rudder model
 * and adds yaw torque proportional to forward speed. Released steering eases the value back to
 * centre. No thrust is applied here, so turning needs existing motion.
 */
using UnityEngine;

namespace Prinelix
{
	public class RudderVehicleMovement : VehicleMovementBase
	{
		[SerializeField]
		private Transform _handle;
		[SerializeField]
		private Transform _rudder;
		[SerializeField]
		// 动力系数
		private AnimationCurve _powerCurve;
		[SerializeField]
		private float _rudderDeflection = 1f;
		private float _rudderTurningAngle = 0.5f;
		private float _rudderInput = 0f;
		[SerializeField]
		private AnimationClip _useClip;

		public override void Move()
		{
			if (Mathf.Approximately(Steering, 0.0f))
			{
				// Recentres at rate 3 per second when steering is released.
				_rudderInput = Mathf.Lerp(_rudderInput, 0.0f, Time.deltaTime * 3);
			}
			else
			{
				// Full steering moves the value 1 per second.
				_rudderInput += Time.deltaTime * (Steering * 1.0f);
				_rudderInput = Mathf.Clamp(_rudderInput, -1.0f, 1.0f);
			}

			var fA = _rudderInput * _rudderTurningAngle * Mathf.Deg2Rad;
			// About -30 degrees of model angle per unit of rudder value.
			var angle = ((-60.0f * _rudderInput) / 2.0f + fA) % 360.0f;
			_rudder.localEulerAngles = new Vector3(0.0f, angle, 0.0f);

			var forwardSpeed = Vector3.Dot(Rigidbody.velocity, base.transform.forward);

			// Torque uses the smoothed rudder value, so it fades out as the rudder recentres.
			Rigidbody.AddTorque(base.transform.up * forwardSpeed * _rudderDeflection * _rudderInput);

			OperatingPosition.transform.rotation = PlayerRegistry.LocalPlayer.Character.PlayerCharacterPosition.rotation;
			OnUsing();
		}
	}
}
