/*
 * Provides a UnityEvent type that takes an IBase so it can be wired in the Inspector, and a game
 * action built in code whose DoAction calls a settable delegate, or does nothing when none is set.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class GameActionEvent : UnityEngine.Events.UnityEvent<IBase>
    {

    }

    public class GameAction : IGameAction
    {
        public string PlayerActionRequiredDescription { get; set; }

        public string ResultingActionDescription { get; set; }

        public Action<IBase> Action { get; set; }

        public void DoAction(IBase obj)
        {
            Action?.Invoke(obj);
        }
    }
}
