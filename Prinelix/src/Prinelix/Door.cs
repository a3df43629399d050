/*
 * Turns a door about one local hinge axis. Awake turns the chosen hinge axis and swing direction
 * into a signed unit vector, and RotateDoor sets the local rotation to an angle times that vector.
 * The range of motion, the durations and the LeanTween ease types are only exposed read-only and
 * are not used here.
 */
using UnityEngine;

namespace Prinelix
{
	public class Door : MonoBehaviour
	{
		public enum DoorHingeAxis
		{
			X,
			Y,
			Z
		}

		public enum Direction
		{
			In,
			Out
		}

		[SerializeField]
		private DoorHingeAxis _doorHingeAxis = DoorHingeAxis.Y;

		[SerializeField]
		private Direction _direction = Direction.Out;

		[SerializeField]
		private float _rangeOfMotion = 120f;

		[SerializeField]
		private float _openingDuration = 0.4f;

		[SerializeField]
		private float _closingDuration = 1f;

		[SerializeField]
		private LeanTweenType _openingEaseType = LeanTweenType.easeInOutCubic;

		[SerializeField]
		private LeanTweenType _closingEaseType = LeanTweenType.easeOutBounce;

		private Vector3 _axis;

		public float RangeOfMotion => _rangeOfMotion;

		public float OpeningDuration => _openingDuration;

		public float ClosingDuration => _closingDuration;

		public LeanTweenType OpeningEaseType => _openingEaseType;

		public LeanTweenType ClosingEaseType => _closingEaseType;

		public Vector3 Axis => _axis;

		private void Awake()
		{
			// In maps to -1 and Out to +1, so the same positive angle swings an In door the
			// opposite way to an Out door.
			int sign = ((_direction != Direction.In) ? 1 : (-1));
			switch (_doorHingeAxis)
			{
			case DoorHingeAxis.X:
				_axis = new Vector3(1 * sign, 0f, 0f);
				break;
			case DoorHingeAxis.Y:
				_axis = new Vector3(0f, 1 * sign, 0f);
				break;
			case DoorHingeAxis.Z:
				_axis = new Vector3(0f, 0f, 1 * sign);
				break;
			}
		}

		public void RotateDoor(float rotation)
		{
			// The angle is absolute, not added to the current pose. For example, 90 with a Y hinge
			// set to In gives Euler(0, -90, 0), and 0 gives the identity local rotation.
			base.transform.localRotation = Quaternion.Euler(rotation * _axis);
		}
	}
}
