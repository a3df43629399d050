using System;

namespace Prinelix.Crafting
{
    // Raised with each newly looked-at object so listeners can add their actions for it.
    public interface IInteracter
    {
        event Action<IBase> GetInteractionActions;
    }
}
