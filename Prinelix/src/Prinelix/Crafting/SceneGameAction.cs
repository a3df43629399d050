/*
 * A game action whose two descriptions and target callbacks are set in the Unity Inspector;
 * DoAction passes the object to the serialized UnityEvent.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{

    [Serializable]
    public class SceneGameAction : IGameAction
    {
        [SerializeField]
        private string _playerActionRequiredDescription;
        [SerializeField]
        private string _resultingActionDescription;
        [SerializeField]
        private GameActionEvent _action;

        public string PlayerActionRequiredDescription { get => _playerActionRequiredDescription; }

        public string ResultingActionDescription { get => _resultingActionDescription; }

        public void DoAction(IBase obj)
        {
            _action?.Invoke(obj);
        }
    }
}
