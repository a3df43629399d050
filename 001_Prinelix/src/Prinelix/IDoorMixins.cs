using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;

namespace Prinelix
{
	public static class IDoorMixins
	{
		public static void SetDoorState(this IDoor door)
		{
			// Only acts while an opening is pending: it flips the open state once, clears the flag
			// and copies this door's layer to each leaf.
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
