namespace Prinelix
{
    /// <summary>
    /// Conditions on the player. The first three are aids, the rest ailments; starvation,
    /// dehydration and tiredness come and go with the stats.
    /// </summary>
    public enum StatusEffect
    {
        BOOST_BREATH,
        SHARK_REPELLENT,
        SUNBLOCK,
        POISON,
        ILLNESS,
        DIARRHOEA,
        SUNSTROKE,
        BROKEN_BONES,
        BLEEDING,
        DEHYDRATION,
        STARVATION,
        TIRED,
    }
}
