/*
 * Swings multi-leaf doors with LeanTween. IsOpening blocks presses mid-swing, and each leaf's
 * completion calls SetDoorState to record the new state.
 */
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;

namespace Prinelix
{
	public static class IDoorMixins
	{
		// Swings every leaf open or shut with its sound; presses while a swing runs are ignored.
		public static void Open(this IDoor door)
		{
			if (door.IsOpening)
				return;
			door.IsOpening = true;
			bool open = !door.IsOpened;
			Singleton<AudioManager>.Instance.PlaySoundAtPosition(open ? door.OpenSound : door.CloseSound, door.transform.position);
			foreach (Door d in door.Doors)
			{
				LeanTween.value(d.gameObject, d.RotateDoor, open ? 0f : d.RangeOfMotion, open ? d.RangeOfMotion : 0f, open ? d.OpeningDuration : d.ClosingDuration)
					.setEase(open ? d.OpeningEaseType : d.ClosingEaseType).setOnComplete(() => door.SetDoorState());
			}
		}

		public static void SetDoorState(this IDoor door)
		{
			// Only the first leaf to finish acts; later leaves find IsOpening already false, so
			// IsOpened flips once per swing and each leaf takes the door's layer.
			if (door.IsOpening)
			{
				door.IsOpened = !door.IsOpened;
				door.IsOpening = false;
				foreach (Door d in door.Doors)
				{
					d.gameObject.layer = door.gameObject.layer;
				}
			}
		}
	}
}
