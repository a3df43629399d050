/*
 * Interactive object used as a mission goal that turns damage and destruction into inspector-wired
 * events: Damage only raises the damaged event with the amount, and Destroy raises the destroyed
 * event and then destroys the game object.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Utilities;

namespace Prinelix
{
    public class InteractiveObject_GOAL : InteractiveObject
    {
        [SerializeField]
        private FloatUnityEvent _damaged;
        [SerializeField]
        private UnityEngine.Events.UnityEvent _destroyed;

        protected virtual void OnDamaged(float damage)
        {
            _damaged?.Invoke(damage);
        }

        protected virtual void OnDestroyed()
        {
            _destroyed?.Invoke();
        }

        public override void Damage(float damage)
        {
            OnDamaged(damage);
        }

        public override void Destroy()
        {
            OnDestroyed();
            BravaNia.Destroy(gameObject);
        }
    }
}
