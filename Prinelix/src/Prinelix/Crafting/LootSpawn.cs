using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class LootSpawn
    {
        
        // Pick an item of the items[] and return it
        public static LootItem ChooseItem(LootItem[] Items, float percentage)
        {
            // Sum up all the individual weights
            var weightsum = 0f;

            foreach (var item in Items)
            {
                weightsum += item.Weight;
            }

            // Run the dice!
            // Pick the spot like wheel of fortune, percentage is the length of this pie slice
            var spot = percentage * weightsum;
            // Subtracts weights until the spot falls inside a slice; for example weights 1, 3 with
            // percentage 0.5 give spot 2, which skips the first item and lands on the second.
            for (var i = 0; i < Items.Length; i++)
            {
                if (spot < Items[i].Weight)
                {
                    return Items[i];
                }
                else
                {
                    spot -= Items[i].Weight;
                }
            }

            // Reached when percentage is 1 or more or weights are zero; an empty array throws
            // here.
            return Items[0];
        }

        [Serializable]
        public class LootItem
        {
            #region Fields
            
            public float Weight;
            public GameObject Item;

            #endregion
        }
    }
}
