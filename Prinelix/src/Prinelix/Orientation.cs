/*
 * Holds a position and rotation relative to a transform and turns them into world space on
 * request. Both fields are serialized so they can be set in the inspector.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// The orientation a player uses when using a vehicle
	/// </summary>
	[Serializable]
	public struct Orientation
	{
		[SerializeField]
		private Vector3 _localPosition;
		public Vector3 LocalPosition => _localPosition;

		[SerializeField]
		[EulerAngles]
		private Quaternion _localRotation;
		public Quaternion LocalRotation => _localRotation;

		public Vector3 GetPosition(Transform relativeTo)
		{
			// Applies the transform's position, rotation and scale to the stored local point.
			return relativeTo.TransformPoint(_localPosition);
		}

		public Quaternion GetRotation(Transform relativeTo)
		{
			// The transform's rotation is applied first, so the stored rotation is measured on the
			// transform's own axes.
			return relativeTo.rotation * _localRotation;
		}

		public Orientation(Vector3 localPosition, Quaternion localRotation)
		{
			_localPosition = localPosition;
			_localRotation = localRotation;
		}
	}
}
