/*
 * Lists item attribute kinds, each tagged with a Description string; where a name and its
 * description differ, only the attribute holds the spaced or hyphenated text.
 */
namespace Prinelix
{
    public enum AttributeType
    {
        /// <summary>
        /// INVALID is pinned to -1 so the rest number from zero: None is 0, Crude 1, Refined 2.
        /// </summary>
        [Description("")]
        INVALID = -1,

        /// <summary>
        /// None and INVALID share an empty description, so the text alone cannot tell them apart.
        /// </summary>
        [Description("")]
        None,

        [Description("Crude")]
        Crude,

        [Description("Refined")]
        Refined,

        [Description("Small")]
        Small,

        [Description("Medium")]
        Medium,

        [Description("Large")]
        Large,

        [Description("Fibrous")]
        Fibrous,

        [Description("Driftwood")]
        Driftwood,

        [Description("Wood")]
        Wood,

        [Description("Plank")]
        Plank,

        [Description("Corrugated")]
        Corrugated,

        [Description("Container")]
        Container,

        [Description("Brick")]
        Steel,

        [Description("Flare")]
        Flare,

        [Description("Spear")]
        Spear,

        /// <summary>
        /// Here and at BuoyBalls the description adds punctuation or a space that the member name
        /// lacks.
        /// </summary>
        [Description("Bolt-Action")]
        BoltAction,

        [Description("Kura")]
        Kura,

        [Description("Quwawa")]
        Quwawa,

        [Description("Tarp")]
        Tarp,

        [Description("Barrel")]
        Barrel,

        [Description("Buoy Balls")]
        BuoyBalls,

        [Description("Tyres")]
        Tyres,

        [Description("Archer")]
        Archer,

        [Description("Clown")]
        Clown,

        [Description("Cod")]
        Cod,

        [Description("Discus")]
        Discus,

        [Description("Lion")]
        Lion,

        [Description("Pilchard")]
        Pilchard,

        [Description("Sardine")]
        Sardine,

        [Description("Tools")]
        Tools,
    }
}
