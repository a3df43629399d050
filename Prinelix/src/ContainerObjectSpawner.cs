/*
 * Serialized setup data only: each slot is a transform with candidate prefabs weighted by rarity,
 * plus an occupied flag hidden from the inspector.
 */
using System;
using UnityEngine;
using Prinelix;

public class ContainerObjectSpawner : MonoBehaviour
{
    [Serializable]
    public class Slot
    {
        public Transform slot;

        public SlotItem[] items;

        [HideInInspector]
        public bool occupied = false;
    }

    [Serializable]
    public class SlotItem
    {
        public GameObject prefab;

        public float rarity;
    }

    [SerializeField] private Slot[] _objectSlots;

    public Slot[] objectSlots { get { return _objectSlots; } }
}
