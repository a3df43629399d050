/*
 * Defines the common contract for Prinelix game objects: parenting, crafting and display identity,
 * raycast mode, damage and destruction.
 */
namespace Prinelix
{
    using Prinelix.Crafting;
    using UnityEngine;

    /// <summary>
    /// Provides an interface for custom game objects to implement.
    /// </summary>
    public interface IBase
    {
        /// <summary>
        /// These lowercase names match Unity Component's own properties, so a MonoBehaviour
        /// satisfies them without extra code.
        /// </summary>
        GameObject gameObject { get; }
        Transform transform { get; }
        Transform TransformParent { get; set; }
        CraftingType CraftingType { get; }
        string DisplayName { get; }
        RaycastMode RaycastMode { get; }
        bool CanParent { get; set; }
        bool IsDamageable { get; }
        void Damage(float damage);

        void Destroy();

        void Parent();
    }
}
