using System;
using UnityEngine;

namespace Prinelix
{
    // What a CellObjectSpawner places in each cell: up to MaximumInstances of Prefab on a lattice,
    // each slot kept when a roll of 0..99 is at most Rarity, jittered, then modified and validated.
    [Serializable]
    public class CellObjectSettings<T> : IPlacementSettings where T : class, ICellObject
    {
        [SerializeField] private T _prefab;
        [SerializeField] private int _maximumInstances;
        [SerializeField, Range(0, 100)] private int _rarity = 100;
        [SerializeField] private float _xPositionJitter;
        [SerializeField] private float _zPositionJitter;
        [SerializeField] private Vector3 _size = Vector3.one;
        [SerializeField] private float _minimumWorldHeight;
        [SerializeField] private float _maximumWorldHeight;
        [SerializeField] private PlacementModifier[] _placementModifiers;
        [SerializeField] private PlacementValidator[] _placementValidators;

        public T Prefab => _prefab;
        public int MaximumInstances => _maximumInstances;
        public int Rarity => _rarity;
        public float XPositionJitter => _xPositionJitter;
        public float ZPositionJitter => _zPositionJitter;
        public Vector3 Size => _size;
        public float MinimumWorldHeight => _minimumWorldHeight;
        public float MaximumWorldHeight => _maximumWorldHeight;
        public PlacementModifier[] PlacementModifiers => _placementModifiers;
        public PlacementValidator[] PlacementValidators => _placementValidators;
    }
}
