/*
 * Mission trigger fired by interacting with an InteractiveObject: it subscribes OnTriggered to the
 * object's Interacted event in Start, unsubscribes on destroy, and copies its own enabled state
 * into the object's CanInteract flag.
 */
using UnityEngine;
using Prinelix.Serialization;

namespace Prinelix
{
    public class InteractiveMissionTrigger : MissionTrigger
    {
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponentAttribute]
        private InteractiveObject _interactiveObject;

        private void Start()
        {
            _interactiveObject.Interacted.AddListener(OnTriggered);
        }

        protected override void OnDestroy()
        {
            _interactiveObject.Interacted.RemoveListener(OnTriggered);
            base.OnDestroy();
        }

        public override void Enable()
        {
            base.Enable();
            // Read after the base call so that CanInteract receives the updated Enabled value;
            // Disable follows the same order.
            _interactiveObject.CanInteract = Enabled;
        }

        public override void Disable()
        {
            base.Disable();
            _interactiveObject.CanInteract = Enabled;
        }
    }
}
