/*
 * Plays named bowstring Animator states on request: pullback, release from a pullback, and plain
 * release; PositionOffset is only stored here.
 */
using UnityEngine;
using Prinelix;

public class BowString : MonoBehaviour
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
