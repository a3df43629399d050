using UnityEngine;

namespace Prinelix
{
    public static class PrinelixTime
    {
        // Real frame time, unaffected by Time.timeScale, for fades and UI that run while the game is
        // paused or frozen.
        public static float DeltaTime => Time.unscaledDeltaTime;
    }
}
