/*
 * Pushes a sailboat forward at a fixed rate on each Move call and turns the sail model from a
 * separate axis input. The sail-to-wind dot product is stored but does not affect the force.
 * Validate runs first and ejects the operator if they are more than 10 units away or the boat is
 * overturned.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix
{
	public class SailVehicleMovement : VehicleMovementBase
	{
		[SerializeField]
		private Transform _sail;
		private float _sailInput;
		private float _sailTurningAngle = 0.5f;
		private float _SailDotWind;
		private Vector3 _velocity;

		private float GetSailInput()
		{
			return Operator.Input.GetAxis(64);
		}

		public override void Move()
		{
			if (!Validate())
			{
				return;
			}

			// Each call adds 1.8055556 × deltaTime of velocity along the heading; the total speed
			// is then capped at 3.7.
			var actual = 1.8055556f * Time.deltaTime;

			_sailInput += Time.deltaTime * (GetSailInput() * 2.0f);
			_sailInput = Mathf.Clamp(_sailInput, -1.0f, 1.0f);
			var fA = _sailInput * _sailTurningAngle * Mathf.Deg2Rad;
			// About -89.5 degrees per unit of input, so full input swings the sail nearly a
			// quarter turn each way.
			var angle = ((-179.0f * _sailInput ) / 2.0f + fA) % 360.0f;
			_sail.localEulerAngles = new Vector3(0.0f, angle, 0.0f);
			_SailDotWind = Vector3.Dot(_sail.transform.forward, Wind.Direction);
			var AbsSailDotWind = 1.0f - Mathf.Abs(_SailDotWind);
			
			_velocity = transform.forward * actual;

			Rigidbody.AddForce(_velocity, ForceMode.VelocityChange);
			Rigidbody.velocity = Vector3.ClampMagnitude(Rigidbody.velocity, 3.7f); 

			OnUsing();
		}

		private bool Validate()
		{
			if (Operator == null)
			{
				return false;
			}

			var operatorDistance = (Operator.transform.position - transform.position).sqrMagnitude;
			// Compares squared distance with 10² = 100, which avoids a square root.
			bool validDistance = operatorDistance <= PrinelixMath.Sqr(10.0f);
			if (!validDistance || IsOverturned())
			{
				Eject(Operator);
				return false;
			}

			return true;
		}
	}
}
