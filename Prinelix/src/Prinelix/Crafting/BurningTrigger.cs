/*
 * Hands each object carrying a Cooking component that enters the trigger to the campfire, and
 * removes it on exit. A crab is killed only when the campfire accepts it.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class BurningTrigger : MonoBehaviour
	{
		[SerializeField]
		private Construction_CAMPFIRE _fire;

		private void OnTriggerEnter(Collider collided)
		{
			Cooking cooking = collided.GetComponent<Cooking>();

			if (!cooking)
				return;

			if (_fire.AddCookable(cooking))
			{
				if (cooking.Food.CraftingType.InteractiveType == InteractiveType.ANIMALS_CRAB)
				{
					cooking.Food.Kill();
				}
			}
		}

		private void OnTriggerExit(Collider collided)
		{
			Cooking cooking = collided.GetComponent<Cooking>();

			if (!cooking)
				return;

			_fire.RemoveCookable(cooking);
		}
	}
}
