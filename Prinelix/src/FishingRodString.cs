/*
 * Plays the same three bowstring Animator states as BowString, so a fishing rod string reuses the
 * bow's pullback and release animations.
 */
using UnityEngine;
using Prinelix;

public class FishingRodString : MonoBehaviour
{
    public Animator Animator;
    public Vector3 PositionOffset;

    public void Pullback()
    {
        Animator.Play("BOWSTRING_PULLBACK");
    }

    public void Pullback_Release()
    {
        Animator.Play("BOWSTRING_PULLBACK_RELEASE");
    }

    public void Release()
    {
        Animator.Play("BOWSTRING_RELEASE");
    }
}
