/*
 * Defines a saveable player that exposes its gameplay components as read-only properties, while
 * input, camera and UI are supplied from outside through the three setters.
 */
namespace Prinelix
{
    using Prinelix.Crafting;

    using UnityEngine;

    /// <summary>
    /// Provides an easy way of creating and settings player objects.
    /// </summary>
    public interface IPlayer : ISaveable
    {
        Transform transform { get; }
        /// <summary>
        /// Id is the only property here with a setter.
        /// </summary>
        int Id { get; set; }
        PlayerCamera PlayerCamera { get; }
        Movement Movement { get; }
        /// <summary>
        /// Input is a Rewired.Player, the type that SetInput takes.
        /// </summary>
        Rewired.Player Input { get; }
        PlayerUI PlayerUI { get; }
        Character Character { get; }
        Statistics Statistics { get; }
        Inventory Inventory { get; }
        Holder Holder { get; }
        Crafter Crafter { get; }
        GameInputController GameInput { get; }
        Torch Torch { get; }
        Audio Audio { get; }
        DeveloperMode DeveloperMode { get; }
        void InitializeComponents();
        void SetInput(Rewired.Player input);
        void SetCamera(PlayerCamera playerCamera);
        void SetUI(PlayerUI playerUI);
    }
}
