/*
 * Runs a player interaction in a coroutine, either alone or with a live interactee object. A
 * successful interaction plays combo audio for both interactive types, using INVALID when there is
 * no interactee.
 */
using Prinelix.Utilities;
using System.Collections;

namespace Prinelix
{
	public static class IInteractableMixins
	{
		public static void Interact_(this IInteractable interactable, IPlayer player, IBase interactee = null)
		{
			if (interactable.IsNullOrDestroyed())
			{
				return;
			}

			CoroutineHelper.StartCoroutine(Interact_Sequence(interactable, player, interactee));
		}

		private static IEnumerator Interact_Sequence(IInteractable interactable, IPlayer player, IBase interactee = null)
		{
			bool success = interactee.IsNullOrDestroyed() ? interactable.Interact(player) : interactable.InteractWithObject(player, interactee);
			if (success)
			{
				Singleton<AudioManager>.Instance.PlayComboAudio(interactable.CraftingType.InteractiveType, interactee.IsNullOrDestroyed() ? InteractiveType.INVALID : interactee.CraftingType.InteractiveType);
			}

			yield break;
		}
	}
}
