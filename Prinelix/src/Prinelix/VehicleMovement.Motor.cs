/*
 * Drives a motorboat through its Rigidbody. Steering moves a rudder value within [-1, 1] that
 * turns the rudder model, throttle pushes along the heading, and yaw torque scales with forward
 * speed, so a boat at rest does not turn.
 */
using UnityEngine;

namespace Prinelix
{
	public class MotorVehicleMovement : VehicleMovementBase
	{
		[SerializeField]
		private Transform _rudder;
		[SerializeField]
		private float _engineForce = 2f;
		[SerializeField]
		private float _rudderDeflection = 1f;
		private float _propellerTurningAngle = 0.5f;
		private float _rudderInput = 0f;

		public override void Move()
		{
			// Moves at 2 per second under full steering and never recentres by itself.
			_rudderInput += Time.deltaTime * (Steering * 2.0f);
			_rudderInput = Mathf.Clamp(_rudderInput, -1.0f, 1.0f);
			var fA = _rudderInput * _propellerTurningAngle * Mathf.Deg2Rad;
			// About -32.5 degrees per unit of rudder value; fA adds only a fraction of a degree.
			var angle = ((-65.0f * _rudderInput) / 2.0f + fA) % 360.0f;
			_rudder.localEulerAngles = new Vector3(0.0f, angle, 0.0f);
			var localEx = base.transform.forward * Mathf.Cos(fA) - Rigidbody.transform.right * Mathf.Sin(fA);
			Rigidbody.AddForce(localEx * _engineForce * Throttle);
			var forwardSpeed = Vector3.Dot(Rigidbody.velocity, base.transform.forward);

			// Uses raw Steering rather than the rudder value.
			Rigidbody.AddTorque(base.transform.up * forwardSpeed * _rudderDeflection * Steering);

			OperatingPosition.transform.rotation = PlayerRegistry.LocalPlayer.Character.PlayerCharacterPosition.rotation;
			OnUsing();
		}
	}
}
