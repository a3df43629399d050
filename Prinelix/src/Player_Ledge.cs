/*
 * Trigger that registers itself as both the active and current ledge of a player entering it, and
 * clears both when that player leaves.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Player_Ledge : MonoBehaviour
{
    public Transform LandPos;
    public bool IsRaft;
    void OnTriggerEnter(Collider collided)
    {
        if (collided.CompareTag("Player"))
        {
            Prinelix.Player player = collided.GetComponent<Prinelix.Player>();
            if (player != null)
            {
                player.Movement.activeLedge = this;
                player.Movement.currentLedge = this;
            }
        }
    }
    void OnTriggerExit(Collider collided)
    {
        if (collided.CompareTag("Player"))
        {
            Prinelix.Player player = collided.GetComponent<Prinelix.Player>();
            if (player != null)
            {
                // The check keeps a ledge entered later from being cleared when the player leaves
                // an earlier, overlapping one.
                if (player.Movement.activeLedge == this)
                {
                    player.Movement.activeLedge = null;
                    player.Movement.currentLedge = null;
                }
            }
        }
    }
}
