using UnityEngine;

namespace Prinelix
{
    // One fish of a shoal: it takes interest in a bobber within its interest radius.
    public class Fish : FishBase
    {
        [SerializeField] private float _interestRadius = 4f;
        [SerializeField] private Vector3 _size = new Vector3(0.2f, 0.2f, 0.5f);

        public override bool CheckPositionInBounds(Vector3 position)
        {
            return GetBounds().Contains(position);
        }

        public override bool CheckPositionInInterestRadius(Vector3 position)
        {
            return (position - transform.position).sqrMagnitude <= _interestRadius * _interestRadius;
        }

        public override Bounds GetBounds()
        {
            return new Bounds(transform.position, _size);
        }
    }
}
