using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // A place a land animal can run to and hide; one animal at a time. Enabled spots are listed
    // for LandAnimal.CollectHidingSpot.
    public class HidingSpot : MonoBehaviour
    {
        private static readonly List<HidingSpot> _spots = new List<HidingSpot>();

        public static IList<HidingSpot> Spots => _spots;

        public LandAnimal HideChild { get; set; }
        public bool Occupied { get; set; }

        private void OnEnable()
        {
            _spots.Add(this);
        }

        private void OnDisable()
        {
            _spots.Remove(this);
        }
    }
}
