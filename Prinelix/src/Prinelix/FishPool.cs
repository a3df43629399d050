using UnityEngine;

namespace Prinelix
{
    // Makes and frees the fish a FishSpawner places in its cells.
    public class FishPool : MonoBehaviour, ICreateCellObjects<FishBase>, IFreeCellObjects<FishBase>
    {
        public FishBase CreateCellObject(FishBase prefab)
        {
            return Instantiate(prefab);
        }

        public void FreeCellObject(FishBase fish)
        {
            if (fish)
            {
                Destroy(fish.gameObject);
            }
        }
    }
}
