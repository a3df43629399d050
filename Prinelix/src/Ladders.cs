/*
 * Trigger volume that makes itself the local player's active ladder while a Player-tagged collider
 * is inside, and on exit clears that ladder and the climbing flag, nudging a climbing player away
 * from it.
 */
using UnityEngine;

public class Ladders : MonoBehaviour
{
    [HideInInspector] public Transform Trans;
    [HideInInspector] public BoxCollider LadderCollider;
    public bool isTree;
    public Transform LandPos;
    [SerializeField]
    private Prinelix.BaseObject _baseObject;

    void Awake()
    {
        Trans = GetComponent<Transform>();
        LadderCollider = GetComponent<BoxCollider>();
    }

    void OnTriggerEnter(Collider collided)
    {
        // Any Player-tagged collider triggers this, but the ladder is always assigned to the local
        // player's movement.
        if (collided.gameObject.CompareTag("Player"))
        {
            IsLadder();
        }
    }
    void OnTriggerExit(Collider collided)
    {
        if (collided.gameObject.CompareTag("Player"))
        {
            IsNotLadder();
        }
    }

    private void IsLadder()
    {
        Prinelix.PlayerRegistry.LocalPlayer.Movement.activeLadder = this;
    }
    private void IsNotLadder()
    {
        // Clears only while this ladder is still the active one, so leaving an older ladder after
        // entering a newer one keeps the newer.
        if (Prinelix.PlayerRegistry.LocalPlayer.Movement.activeLadder == this)
        {
            if (Prinelix.PlayerRegistry.LocalPlayer.Movement.isClimbingLadder)
            {
                // Time.deltaTime scales only the upward term, so the move is one unit backward
                // plus 0.2 × deltaTime upward.
                Prinelix.PlayerRegistry.LocalPlayer.Movement.CharacterController.Move(
                    -Prinelix.PlayerRegistry.LocalPlayer.Movement.transform.forward * 1f +
                    Prinelix.PlayerRegistry.LocalPlayer.Movement.transform.up * 0.2f *
                    Time.deltaTime);
            }
            Prinelix.PlayerRegistry.LocalPlayer.Movement.activeLadder = null;
            Prinelix.PlayerRegistry.LocalPlayer.Movement.isClimbingLadder = false;
        }
    }
}
