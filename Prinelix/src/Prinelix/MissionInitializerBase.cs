/*
 * Base for components that connect a mission controller to outside systems: subclasses wire the
 * mission in Start and unwire it in OnDestroy, and the controller is a serialized field exposed to
 * them as Mission.
 */
using UnityEngine;
using Prinelix.Serialization;

namespace Prinelix
{
    public abstract class MissionInitializerBase : MonoBehaviour
    {
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponentAttribute]
        private MissionControllerBase _mission;

        protected MissionControllerBase Mission
        {
            get
            {
                return _mission;
            }
        }

        protected virtual void Start()
        {
            WireMission();
        }

        protected virtual void OnDestroy()
        {
            UnwireMission();
        }

        protected abstract void WireMission();
        protected abstract void UnwireMission();
    }
}
