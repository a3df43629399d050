/*
 * Mission goal backed by an InteractiveObject_GOAL: it reports that object's display name, uses
 * this transform's world position as its location, and returns that object's health units as its
 * completion value.
 */
using UnityEngine;
using Prinelix.Serialization;

namespace Prinelix
{
    public class InteractiveMissionGoal : MissionGoalBase
    {
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponentAttribute]
        private InteractiveObject_GOAL _interactiveObject;

        public override string Name
        {
            get
            {
                return _interactiveObject.DisplayName;
            }
        }

        public override Vector3 Location
        {
            get
            {
                return transform.position;
            }
        }

        public override float GetCompletionPercent()
        {
            return _interactiveObject.GetHealthUnits();
        }
    }
}
