using System;

namespace Prinelix
{
    /// <summary>
    /// Holds the animation set of an item type, as AudioManager holds its audio combos. Only the
    /// mod's extended items name a combo; nothing plays one yet.
    /// </summary>
    public class AnimationManager
    {
        [Serializable]
        public class AnimationCombo
        {
            public InteractiveType Type;
        }
    }
}
