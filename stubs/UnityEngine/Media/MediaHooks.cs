// Engine stand-in (UnityEngine): the media part's side of core's loop hooks. Playing audio sources,
// animators and animations advance once a frame; cameras are tracked for Camera.main; statics reset.
using System.Collections.Generic;

namespace UnityEngine
{
    // A media component that advances with time; Tick returns false once it has nothing left to play.
    internal interface IMediaTick
    {
        bool Tick(float dt);
    }

    internal static class MediaTicker
    {
        internal static readonly HashSet<IMediaTick> Live = new HashSet<IMediaTick>();

        internal static void Track(IMediaTick t) => Live.Add(t);
    }

    internal static partial class EngineHooks
    {
        static partial void MediaUpdate(float dt)
        {
            if (MediaTicker.Live.Count == 0) return;
            foreach (var t in new List<IMediaTick>(MediaTicker.Live))
                if (!(t is Object o && o) || !t.Tick(dt)) MediaTicker.Live.Remove(t);
        }

        static partial void MediaComponentAdded(Component c)
        {
            if (c is Camera cam) Camera.s_all.Add(cam);
            if (c is IMediaTick t) MediaTicker.Track(t); // a clone of a playing source keeps playing
        }

        static partial void MediaComponentRemoved(Component c)
        {
            if (c is Camera cam) Camera.s_all.Remove(cam);
            if (c is IMediaTick t) MediaTicker.Live.Remove(t);
        }

        static partial void MediaReset()
        {
            MediaTicker.Live.Clear();
            Camera.s_all.Clear();
            Shader.s_globals.Clear();
            Texture2D.s_black = null;
            AudioListener.volume = 1f;
            QualitySettings.pixelLightCount = 4;
        }
    }
}
