/*
 * Picks and plays a footstep clip for the local player from its movement state: water clips while
 * floating in water, silence on a moving platform or on a ladder out of water, and otherwise a
 * surface found by a downward raycast. On terrain-tagged ground the clip set comes from height
 * bands of the player's feet; any other surface uses the default set. Volume follows the player's
 * speed, and a shared index steps through clips 0 to 4 so consecutive steps vary.
 */
using Prinelix;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Footstep : Singleton<Footstep>
{
    // Variables
    [SerializeField]
    private LayerMask rayCastMasks;
    [SerializeField]
    private AudioClip[] soundDefault;
    [SerializeField]
    private AudioClip[] soundGrass;
    [SerializeField]
    private AudioClip[] soundDirt;
    [SerializeField]
    private AudioClip[] soundStone;
    [SerializeField]
    private AudioClip[] soundDrySand;
    [SerializeField]
    private AudioClip[] soundWetSand;
    [SerializeField]
    private AudioClip[] soundWater;
    [SerializeField]
    private AudioClip[] soundLadder;
    /// <summary>
    /// Cached in Awake; RequireComponent keeps an AudioSource on the same object.
    /// </summary>
    private AudioSource _audio;
    /// <summary>
    /// Cycles 0 to 4 across calls and indexes whichever array is chosen, so each clip array needs
    /// at least five entries.
    /// </summary>
    private int _clipIndex;

    // Used for initialization
    void Awake()
    {
        // Grab audio source
        _audio = GetComponent<AudioSource>();
    }

    // Used to play the sound
    public void PlayFootstep(float intensity)
    {
        // Always reads the local player, so only that player's movement is voiced here.
        Movement movement = PlayerRegistry.LocalPlayer.Movement;

        if (movement == null)
        {
            return;
        }

        // IF statement to check if the characters is on a moving surface
        if (movement.activePlatform != null)
        {
            return;
        }

        // Swimming in or hovering above water
        if (movement.isFloating && movement.inWater)
        {
            _audio.clip = soundWater[_clipIndex];
        }
        else
        {
            // Climbing a ladder
            if (movement.isClimbingLadder && !movement.inWater)
            {
                return;
            }
            else
            {
                // Base movement
                if (movement.grounded)
                {
                    // Rays from where they would be placed
                    bool hit = Physics.Raycast(movement.transform.position, Vector3.down, out RaycastHit terrainHit, 10, rayCastMasks.value, QueryTriggerInteraction.Ignore);
                    // If the ray finds a surface
                    if (hit)
                    {
                        // If terrain
                        if (terrainHit.collider.gameObject.CompareTag("Terrain"))
                        {
                            // Account for terrain height - Half player height
                            float heightMap = movement.transform.position.y - movement.CharacterController.height / 2;

                            // Choose sound depending on height
                            // 0.00? - 0.04
                            if (heightMap < 0.05f)
                            {
                                // heightMap is the transform height minus half the controller
                                // height, so a transform at y 1.5 with height 2 gives 0.5, which
                                // falls in the dry sand band; below 0.05 the water set is used.
                                _audio.clip = soundWater[_clipIndex];
                            }
                            // 0.05 - 0.34
                            else if (heightMap < 0.35f)
                            {
                                _audio.clip = soundWetSand[_clipIndex];
                            }
                            // 0.35 - 1.19
                            else if (heightMap < 1.2f)
                            {
                                _audio.clip = soundDrySand[_clipIndex];
                            }
                            // 1.2 - 1.99
                            else if (heightMap < 2)
                            {
                                _audio.clip = soundDirt[_clipIndex];
                            }
                            // Above 2
                            else
                            {
                                _audio.clip = soundGrass[_clipIndex];
                            }
                        }
                        // Not on terrain, use default sound
                        else
                        {
                            // The ray hit a collider that is not tagged Terrain.
                            _audio.clip = soundDefault[_clipIndex];
                        }
                    }
                    else
                    {
                        // Nothing on the mask lay within 10 units below the player (triggers
                        // ignored), so the default set is used.
                        _audio.clip = soundDefault[_clipIndex];
                    }
                }
            }
        }

        // When the player is neither floating in water nor grounded, no branch assigns a clip, so
        // the clip left by the previous call is the one that plays.
        if (_audio.clip != null)
        {
            // Speed times ten, clamped to 0..1: 0.05 units per second gives volume 0.5, and
            // anything at or above 0.1 gives full volume.
            _audio.volume = Mathf.Clamp01(Mathf.Abs(movement.GetVelocity().magnitude * 10));
            _audio.Play();
        }

        // The early returns above skip this, so the index only advances on calls that reach the
        // end.
        _clipIndex++;
        if (_clipIndex > 4)
        {
            _clipIndex = 0;
        }
    }
}
