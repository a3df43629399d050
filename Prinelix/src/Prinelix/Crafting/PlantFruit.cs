/*
 * Keeps one plant's attached fruit and regrows a full set once growthTime days have passed since
 * the last harvest. The harvest clock restarts only when the last fruit is detached, so fruit
 * never regrows while some is still hanging. Fruit added through AddFruit, whether new or restored
 * from a save, is anchored and watched for detachment in the same way.
 */
using System.Collections.Generic;

namespace Prinelix.Crafting
{
	public class PlantFruit : IPoll
    {
        private readonly IFruitFactory _fruitFactory;
        private readonly PlantType _plantType;
        private readonly float _growthTime;
        private readonly UnityEngine.Transform[] _fruitPositions;

        private System.DateTime _lastHarvestedTime;
        private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();

        public IList<InteractiveObject_FOOD> Fruits => _fruits;
        public System.DateTime LastHarvestedTime { get { return _lastHarvestedTime; } set { _lastHarvestedTime = value; } }

        public PlantFruit(IFruitFactory fruitFactory, PlantType plantType, UnityEngine.Transform[] fruitPositions, float growthTime)
        {
            _fruitFactory = fruitFactory;
            _plantType = plantType;
            _fruitPositions = fruitPositions;
            _growthTime = growthTime;
        }

        public void Poll()
        {
            // Days since the last harvest: with growthTime 3, a harvest 3.5 days ago creates fruit
            // and one 2 days ago does not.
            float delta = GameTime.GetDaysSince(_lastHarvestedTime);
            
            if (delta > _growthTime)
            {
                CreateFruit();
            }
        }

        private void CreateFruit()
        {
            // A partly picked set is not topped up; new fruit comes only after every fruit is
            // gone.
            if (_fruits.Count > 0)
            {
                return;
            }

            _fruits.Clear();

            // One fruit per fruit position, placed and turned to match that position.
            for (int i = 0; i < _fruitPositions.Length; i++)
            {
                UnityEngine.GameObject fruit = _fruitFactory.CreateFruit(_plantType);
                fruit.transform.position = _fruitPositions[i].position;
                fruit.transform.rotation = _fruitPositions[i].rotation;

                InteractiveObject_FOOD food = fruit.GetComponent<InteractiveObject_FOOD>();
                AddFruit(food, _fruitPositions[i]);
            }
        }

        public void AddFruit(InteractiveObject_FOOD fruit, UnityEngine.Transform position)
        {
            fruit.Attach(new StaticAttachingAnchor(position));
            fruit.Detached += Fruit_Detached;
            _fruits.Add(fruit);
        }

        /// <summary>
        /// Unsubscribing before detaching keeps these releases from reaching Fruit_Detached, so
        /// clearing does not restart the harvest clock.
        /// </summary>
        public void ClearFruit(bool spoil = false)
        {
            for (int i = 0; i < _fruits.Count; i++)
            {
                _fruits[i].Detached -= Fruit_Detached;
                _fruits[i].DetachFromImpact();

                if (spoil)
                {
                    _fruits[i].Spoil();
                }
            }

            _fruits.Clear();
        }

        private void Fruit_Detached(IAttachable sender)
        {
            InteractiveObject_FOOD food = sender as InteractiveObject_FOOD;
            if (food != null)
            {
                _fruits.Remove(food);

                // The clock restarts only when the last fruit is taken.
                if (_fruits.Count == 0)
                {
					_lastHarvestedTime = GameTime.Now;
                }
            }
        }
    }
}
