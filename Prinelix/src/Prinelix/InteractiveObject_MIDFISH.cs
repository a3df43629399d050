/*
 * A creature that cross-fades to an optional TakeDamage animation when hit. When destroyed, it
 * first spawns a ragdoll from a prefab at its position, copies its transforms onto that ragdoll,
 * and then runs the base destroy.
 */
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_MIDFISH : InteractiveObject
	{
		#region Inspector Variables
		[SerializeField]
		private InteractiveObject _ragdollPrefab = null;

		[SerializeField]
		private Animation _animation = null;
		#endregion

		#region Methods
		public override void Destroy()
		{
			CreateRagdoll();

			base.Destroy();
		}

		/// <summary>
		/// Virtual, so subclasses can replace how the ragdoll is built.
		/// </summary>
		protected virtual void CreateRagdoll()
		{
			InteractiveObject ragdoll = Instantiate(_ragdollPrefab) as InteractiveObject;

			ragdoll.transform.position = transform.position;

			transform.CopyTransformsToRecursive(ragdoll.transform);
			transform.CopyProjectiles(ragdoll.transform, ragdoll);
		}

		public override void Damage(float damage)
		{
			if (_animation)
			{
				// The clip is looked up first, so an Animation without a TakeDamage clip skips the
				// cross-fade.
				if (_animation["TakeDamage"])
				{
					_animation.CrossFade("TakeDamage", 0.1f);
				}
			}

			base.Damage(damage);
		}
		#endregion
	}
}
