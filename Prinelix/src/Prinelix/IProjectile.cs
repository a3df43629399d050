using UnityEngine;

namespace Prinelix
{
    // Pierce sticks the projectile into a transform; Reset makes it a loose item again.
    public interface IProjectile
    {
        void Reset();
        void Pierce(Transform transform);
    }
}
