/*
 * Helpers that configure, restore, add or remove a physical object's Rigidbody. Each returns early
 * for a null or destroyed object, and all except CheckRigidbody also return early when no
 * Rigidbody exists.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Reflection;
using UnityEngine;

namespace Prinelix
{
	public static class IPhysicalMixins
	{
		public static void InitializeRigidbody(this IPhysical physical, bool nonKinematic)
		{
			if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
			{
				return;
			}

			// True gives a simulated body with gravity; false makes it kinematic with no gravity.
			physical.rigidbody.useGravity = nonKinematic;
			physical.rigidbody.isKinematic = !nonKinematic;
		}

		public static void LoadRigidbody(this IPhysical physical, JObject data)
		{
			if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
			{
				return;
			}

			var rigidbodyData = data.GetField(typeof(Rigidbody).Name);
			// A save without a Rigidbody block leaves the body's current state unchanged.
			if (rigidbodyData != null)
			{
				JSerializer.DeserializeInto(rigidbodyData, physical.rigidbody);
			}
		}

		public static void CheckRigidbody(this IPhysical physical)
		{
			if (physical.IsNullOrDestroyed() || physical.rigidbody != null)
			{
				return;
			}

			physical.gameObject.AddComponent<Rigidbody>();
		}

		public static void RemoveRigidbody(this IPhysical physical)
		{
			if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
			{
				return;
			}

			physical.rigidbody.Destroy();
		}
	}
}
