/*
 * Two surface kinds: Ground is 0, Water is 1.
 */
namespace Prinelix
{
    public enum LandType
    {
        Ground,
        Water
    }
}
