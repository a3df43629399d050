using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // Knows every live fish, so a fishing rod can ask which fish is interested in its bobber.
    public class FishingManager : Singleton<FishingManager>
    {
        private readonly List<FishBase> _fishes = new List<FishBase>();

        public void Add(FishBase fish)
        {
            if (!_fishes.Contains(fish))
                _fishes.Add(fish);
        }

        public void Remove(FishBase fish)
        {
            _fishes.Remove(fish);
        }

        // The nearest visible fish whose interest radius holds the position, or null.
        public IFishable GetInterestedFishableAt(Vector3 position)
        {
            FishBase closest = null;
            float closestSqrDistance = float.MaxValue;

            for (int i = 0; i < _fishes.Count; i++)
            {
                FishBase fish = _fishes[i];
                if (!fish || !fish.Renderer || !fish.Renderer.Visible || !fish.CheckPositionInInterestRadius(position))
                    continue;

                float sqrDistance = (fish.transform.position - position).sqrMagnitude;
                if (sqrDistance < closestSqrDistance)
                {
                    closest = fish;
                    closestSqrDistance = sqrDistance;
                }
            }

            return closest;
        }

        public IFishRenderer GetFishableRenderable(IFishable fishable)
        {
            return fishable as IFishRenderer;
        }
    }
}
