/*
 * Query helpers that run Unity overlaps, sphere casts and raycasts and return the T components on
 * what they hit. The list helpers other than GetComponentsInBounds drop hits without a T.
 * GetComponentSphereCast and GetComponentRaycast return null when nothing is hit or the hit lacks
 * a T.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Smooth.Slinq;

namespace Prinelix.Utilities
{
	public static class PrinelixPhysics
	{
		/// <summary> 
		/// Gets the components on all colliders whose bounds intersect the bounds of any collider in the set.
		/// Each collider is checked with an overlap sphere around its bounds.
		/// </summary>
		/// <param name='colliders'>
		/// Set of colliders to check between.
		/// </param>
		public static IList<T> GetComponentsInBounds<T>(Collider[] colliders, int layermask) where T : Component
		{
			var components = new List<T>();

			for (int i = 0; i < colliders.Length; ++i)
			{
				var collider = colliders[i];

				// The radius is the bounds diagonal times √2/2: a box from (0,0,0) to (2,0,0) has
				// diagonal 2 and radius ≈1.414. This exceeds the half-diagonal, so the sphere
				// covers the whole box; hits are then narrowed by exact bounds intersection.
				var min = collider.bounds.min;
				var max = collider.bounds.max;
				var delta = (min - max).magnitude;
				var radius = delta * Mathf.Sqrt(2.0f) * 0.5f;
				var hits = Physics.OverlapSphere(collider.bounds.center, radius, layermask);
				for (int j = 0; j < hits.Length; ++j)
				{
					// Each intersecting hit's GetComponent<T> result is added as is, with no null
					// filter. A collider reached from several source colliders is added once per
					// source, and a source on the layermask finds itself.
					if (collider.bounds.Intersects(hits[j].bounds))
					{
						components.Add(hits[j].GetComponent<T>());
					}
				}
			}

			return components;
		}

		public static IList<T> GetComponentsInSphere<T>(Vector3 position, float radius, int layermask) where T : Component
		{
			return Physics.OverlapSphere(position, radius, layermask).Slinq()
				.Select(collider => collider.GetComponent<T>())
				.Where(component => component != null)
				.ToList();
		}

		public static T GetComponentSphereCast<T>(Ray ray, float radius, float distance, int layermask) where T : Component
		{
			RaycastHit hit;
			if (Physics.SphereCast(ray, radius, out hit, distance, layermask))
			{
				return hit.collider.GetComponent<T>();
			}
			return default(T);
		}

		public static IList<T> GetComponentSphereCastAll<T>(Ray ray, float radius, float distance, int layermask) where T : Component
		{
			return Physics.SphereCastAll(ray, radius, distance, layermask).Slinq()
				.Select(hit => hit.collider.GetComponent<T>())
				.Where(component => component != null)
				.ToList();
		}

		public static T GetComponentRaycast<T>(this Ray ray, float distance, int layermask, RaycastHitGetBody getBody = RaycastHitGetBody.Collider) where T : Component
		{
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, distance, layermask))
			{
				// In Rigidbody mode the component is read from the hit rigidbody's object, falling
				// back to the collider when the hit has no rigidbody.
				if (getBody == RaycastHitGetBody.Rigidbody && hit.rigidbody != null)
				{
					return hit.rigidbody.GetComponent<T>();
				}
				else
				{
					return hit.collider.GetComponent<T>();
				}
			}
			return default(T);
		}

		public static T GetComponentRaycastAll<T>(Ray ray, float distance, int layermask) where T : Component
		{
			var hits = Physics.RaycastAll(ray, distance, layermask);
			// RaycastAll results are not sorted by distance, so the first T found is not
			// necessarily the nearest one.
			return hits.Slinq()
				.Select(hit => hit.collider.GetComponent<T>())
				.Where(component => component != null)
				.FirstOrDefault();
		}

		public static IList<T> GetComponentsRaycastAll<T>(Ray ray, float distance, int layermask) where T : Component
		{
			var hits = Physics.RaycastAll(ray, distance, layermask);
			return hits.Slinq()
				.Select(hit => hit.collider.GetComponent<T>())
				.Where(component => component != null)
				.ToList();
		}

		public static bool CheckComponentInSphere<T>(Vector3 position, float radius, int layermask) where T : Component
		{
			var colliders = Physics.OverlapSphere(position, radius, layermask).Slinq();

			// Any stops at the first collider carrying a T; the component converts to bool through
			// Unity's object check.
			return colliders.Any(collider => collider.GetComponent<T>());
		}

		public static bool CheckComponentRaycast<T>(Ray ray, float distance, int layermask) where T : Component
		{
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, distance, layermask))
			{
				// Only the nearest hit is tested, so a T behind a nearer collider without one
				// yields false.
				if (hit.collider.GetComponent<T>())
				{
					return true;
				}
			}

			return false;
		}

		public static bool CheckComponentSpherecast<T>(Ray ray, float radius, float distance, int layermask) where T : Component
		{
			RaycastHit hit;
			if (Physics.SphereCast(ray, radius, out hit, distance, layermask))
			{
				if (hit.collider.GetComponent<T>())
				{
					return true;
				}
			}

			return false;
		}
	}


}
