/*
 * Tags a collider with the kind of construction piece it stands for; the kind is set in the
 * inspector and read through Type.
 */
using UnityEngine;
using System;
using Prinelix;
using Prinelix.Crafting;

public class GhostCollider : MonoBehaviour
{
    /// <summary>
    /// The values are explicit because Unity stores serialized enums as their integers, so
    /// renumbering would change what existing prefabs hold.
    /// </summary>
    public enum ColliderType : int
    {
        NONE = 0,
        FOUNDATION = 1,
        FLOOR = 2,
        WEDGE_FOUNDATION = 3,
        WEDGE_FLOOR = 4,
        WALL = 5,
        WALL_HALF = 6,
        WALL_SLOPED = 7,
        STEPS = 8,
        DOOR = 9,
        ROOF_MIDDLE = 10,
        RAFT_BASE = 11,
        RAFT_FLOOR = 12,
        VEHICLE_SAIL = 13,
        VEHICLE_MOTOR = 14,
        FARMING_PATCH = 15,
        HOOK = 16,
        SHELF = 17,
        ROOF_CORNER = 18,
        ROOF_CAP = 19,
        ROOF_WEDGE = 20
    }

    [SerializeField] private ColliderType _type;

    public ColliderType Type { get { return _type; } }
}
