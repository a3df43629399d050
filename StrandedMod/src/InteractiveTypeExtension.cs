/*
 * Creates interactive types beyond those the game's InteractiveType enum defines, by casting a
 * number past the enum's value count to the enum. The second constructor also registers an audio
 * combo for the new type that reuses the clips of an existing type, so the audio manager can find
 * sounds for it. A static list is available to hold the created objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;

namespace StrandedMod
{
    public class InteractiveTypeExtension
    {
        public static List<ExtendedInteractiveObject> ExtendedInteractiveObjects =
            new List<ExtendedInteractiveObject>();
        public class ExtendedInteractiveObject
        {
            public AnimationManager.AnimationCombo AnimationCombo;
            public readonly InteractiveType Type;
            readonly string typeId;
            string name;

            public ExtendedInteractiveObject(string itemTypeName)
            {
                var interactiveTypes = Enum.GetValues(typeof(InteractiveType)).Cast<InteractiveType>().ToList();
                name = itemTypeName;
                // Count plus one lies past the defined values when they are numbered from zero
                // without gaps; for example, 40 defined values give 41. ToString on a value with
                // no enum name returns the number, so typeId would be "41".
                Type = (InteractiveType) (interactiveTypes.Count + 1);
                typeId = Type.ToString();
            
            }

            public ExtendedInteractiveObject(string itemTypeName, InteractiveType interactiveType)
            {
                var interactiveTypes = Enum.GetValues(typeof(InteractiveType)).Cast<InteractiveType>().ToList();
                name = itemTypeName;
                Type = (InteractiveType)(interactiveTypes.Count + 1);
                typeId = Type.ToString();
                // Copies the clips of an existing type so the new type plays the same sounds.
                // A type with no audio combo gets none.
                var audioCombo =
                    Singleton<AudioManager>.Instance.Combos.Find(m => m.Type == interactiveType);
                if (audioCombo == null)
                    return;

                var newAudioCombo = new AudioManager.AudioCombo
                {
                    Combos = audioCombo.Combos,
                    EmptyClip = audioCombo.EmptyClip,
                    SplitClip = audioCombo.SplitClip,

                    Type = Type,
                    TypeId = typeId
                };
                // Adding to the manager's shared Combos list lets the same Find lookup used above
                // locate the new type.
                Singleton<AudioManager>.Instance.Combos.Add(newAudioCombo);
            }
        }
    }
}
