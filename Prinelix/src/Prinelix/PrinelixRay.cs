using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// A ray with a fixed length; EndPoint is origin + direction * length, e.g. origin (0,0,0),
	/// direction (0,0,1), length 5 gives (0,0,5).
	/// </summary>
	public struct PrinelixRay
	{
		private Ray _ray;
		private float _length;
		public Ray BaseRay
		{
			get => _ray;
		}

		public Vector3 OriginPoint
		{
			get => _ray.origin;
			set => _ray.origin = value;
		}
		public Vector3 Direction
		{
			get => _ray.direction;
		}

		/// <summary>
		/// End point of this Prinelix ray.
		/// </summary>
		public Vector3 EndPoint
		{
			get => _ray.origin + _ray.direction * _length;
		}

		/// <summary>
		/// End to end distance of the prinelix ray.
		/// </summary>
		public float Length
		{
			get => _length;
		}

		public PrinelixRay(Vector3 origin, Vector3 direction, float length)
		{
			_ray = new Ray(origin, direction);
			_length = length;
		}

		public PrinelixRay(Ray ray, float length)
		{
			_ray = ray;
			_length = length;
		}

		/// <summary>
		/// Unlike EndPoint, the distance given here is not limited by Length.
		/// </summary>
		public Vector3 GetPoint(float distance)
		{
			return _ray.origin + _ray.direction * distance;
		}
	}
}
