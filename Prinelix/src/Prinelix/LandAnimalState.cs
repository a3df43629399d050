/*
 * Seven states; Explore is 0 and Dying is 6.
 */
namespace Prinelix
{
    public enum LandAnimalState
    {
        Explore,
        Idle,
        Flee,
        Hide,
        Chase,
        AttackStance,
        Dying
    }
}
