/*
 * Holds camera animation names as string constants; the LANDHIGH constant's value keeps an
 * underscore, Land_High, that the constant name drops.
 */
namespace Prinelix
{
    /// <summary>
    /// Names of camera animations.
    /// </summary>
    public static class CameraAnimation
    {
        public const string ANIMATION_JUMP = "Jump";
        public const string ANIMATION_LAND = "Land";
        public const string ANIMATION_LANDHIGH = "Land_High";
        public const string ANIMATION_VOMIT = "Vomit";
        public const string ANIMATION_TAKEDAMAGE = "TakeDamage";
        public const string ANIMATION_COLLAPSE = "Collapse";
    }
}
