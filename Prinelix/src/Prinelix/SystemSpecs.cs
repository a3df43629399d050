using UnityEngine;

namespace Prinelix
{
    public static class SystemSpecs
    {
        // DirectX 11 class hardware runs shader model 5.0.
        public static bool CheckDirectX11Support()
        {
            return SystemInfo.graphicsShaderLevel >= 50;
        }
    }
}
