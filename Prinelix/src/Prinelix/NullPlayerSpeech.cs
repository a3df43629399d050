/*
 * Placeholder speech whose Play only logs an error instead of playing anything.
 */
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix {
    public class NullPlayerSpeech : NullObject<NullPlayerSpeech>, IPlayerSpeech {
        public void Play(string name, bool underwater) {
            Debug.LogError("NullPlayerSpeech::Play:: Not implemented!");
        }
    }
}
