/*
 * Shows a plant's growth by turning on one stage object, chosen by how many days have passed since
 * planting compared with the growth time. When the plant is dead, every stage is hidden and the
 * dead object is shown instead.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class PlantModel : IPoll
    {
        private readonly GameObject[] _plantStages;
        private readonly GameObject _deadStage;
        private readonly float _growthTime;

        private DateTime _startedGrowingTime;
        private bool _dead;
        private int _stage;

        public DateTime StartedGrowingTime { get { return _startedGrowingTime; } set { _startedGrowingTime = value; } }
        public bool Dead { get { return _dead; } set { _dead = value; } }
        
        public PlantModel(GameObject[] plantStages, GameObject deadStage, float growthTime)
        {
            _plantStages = plantStages;
            _deadStage = deadStage;
            _growthTime = growthTime;
        }

        public void Poll()
        {
            UpdateStage();
        }

        public void UpdateStage()
        {
            // Stages are switched only when the dead state and the dead object disagree, so
            // repeated polls on a dead plant do no work.
            if (_dead && !_deadStage.activeSelf)
            {
                for (int i = 0; i < _plantStages.Length; i++)
                {
                    _plantStages[i].SetActive(false);
                }

                _deadStage.SetActive(true);
            }
            else if (!_dead && _deadStage.activeSelf)
            {
                _deadStage.SetActive(false);
            }

            if (!_dead)
            {
                float delta = GameTime.GetDaysSince(_startedGrowingTime);

                // With growthTime 4 and 2.5 days passed: 2.5 / 4 * 4 = 2.5, truncated to stage 2;
                // after 4 days or more the stage is 4, and a start time in the future gives 0.
                _stage = Mathf.Clamp((int)((delta / _growthTime) * 4), 0, 4);

                for (int i = 0; i < _plantStages.Length; i++)
                {
                    // Only the current stage object is active, and the earlier ones are hidden.
                    _plantStages[i].SetActive(_stage == i);
                }
            }
        }
    }
}
