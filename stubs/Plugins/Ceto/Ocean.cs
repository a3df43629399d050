// Stand-in for Ceto (ocean): a flat ocean at its level. Wave queries answer the level, there is no
// displacement, and wave overlays only hold their settings. Ocean.Instance is the scene's ocean, or one
// created on first use when the scene has none (the game expects one to exist).
using System.Collections.Generic;
using UnityEngine;

namespace Ceto
{
    public class Ocean : MonoBehaviour
    {
        private static Ocean _instance;

        public float level;

        public static Ocean Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<Ocean>() ?? new GameObject("Ocean").AddComponent<Ocean>();
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        public float QueryWaves(float x, float z) => level;

        public void QueryWaves(IEnumerable<WaveQuery> querys)
        {
            foreach (var query in querys)
                query.result = new WaveQueryResult { height = level };
        }

        // Flat water: the surface never moves away from the level.
        public float FindMaxDisplacement(bool inculdeOverlays) => 0f;
    }

    public class WaveQuery
    {
        public float posX, posZ;
        public WaveQueryResult result;

        public WaveQuery() { }

        public WaveQuery(float x, float z)
        {
            posX = x;
            posZ = z;
        }
    }

    public struct WaveQueryResult
    {
        public float height;
    }

    public enum OVERLAY_MASK_MODE { WAVES }

    public abstract class OverlayTexture
    {
        public Texture tex, mask;
        public float alpha, maskAlpha;
        public OVERLAY_MASK_MODE maskMode;
    }

    public class OverlayHeightTexture : OverlayTexture { }

    public class OverlayNormalTexture : OverlayTexture { }

    public class OverlayFoamTexture : OverlayTexture { }

    public class OverlayClipTexture : OverlayTexture
    {
        public bool ignoreQuerys;
    }

    public class AddWaveOverlay : MonoBehaviour
    {
        public float width, height;
        public OverlayHeightTexture heightTexture;
        public OverlayNormalTexture normalTexture;
        public OverlayFoamTexture foamTexture;
        public OverlayClipTexture clipTexture;
    }
}
