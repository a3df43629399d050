namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating and managing skill requierments.
    /// </summary>
    public interface INeedSkills
    {
        /// <summary>
        /// The skill a player must have to use this object.
        /// </summary>
        SkillType SkillRequired { get; }
    }
}
