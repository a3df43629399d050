/*
 * A harvestable object that spawns an optional hit particle each time it is damaged before passing
 * the damage on. When destroyed, it spawns one resource prefab at each paired spawn transform,
 * then an optional particle and an optional sound, and then runs the base destroy.
 */
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_HARVESTRESOURCE : InteractiveObject
	{
		#region Inspector Variables
		[SerializeField]
		private GameObject[] _resources = null;

		[SerializeField]
		private Transform[] _resourceSpawns = null;

        [SerializeField]
        private GameObject _hitParticle = null;

        [SerializeField]
        private GameObject _harvestParticle = null;

        [SerializeField]
        private Transform _particlePos = null;

        [SerializeField]
        private AudioClip _harvestSound = null;

        #endregion

        #region Methods
        public override void Damage(float damage)
		{
            if (_hitParticle)
            {
                // _particlePos must be assigned whenever _hitParticle or _harvestParticle is set,
                // because its position is read here.
                ParticleManager.CreateParticle(_hitParticle, _particlePos.position);
            }

            base.Damage(damage);
		}

		public override void Destroy()
		{
			// _resources and _resourceSpawns are paired by index, so _resourceSpawns needs at
			// least as many entries as _resources.
			for (int i = 0; i < _resources.Length; ++i)
			{
                Instantiate(
                    _resources[i], 
                    _resourceSpawns[i].position, 
                    _resourceSpawns[i].rotation);
            }
            if (_harvestParticle)
            {
                ParticleManager.CreateParticle(_harvestParticle, _particlePos.position);
            }
            if (_harvestSound)
            {
                AudioManager.Instance.PlaySound(_harvestSound);
            }
            base.Destroy();
		}
        #endregion
    }
}
