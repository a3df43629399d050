/*
 * Applies poison to the local player when its collider enters this trigger; other colliders are
 * ignored.
 */
using Prinelix;
using UnityEngine;

public class SeaUrchins : MonoBehaviour
{
	public void OnTriggerEnter(Collider other)
	{
		if(other.transform == PlayerRegistry.LocalPlayer.transform)
		{
			PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.POISON);
		}
	}
}
