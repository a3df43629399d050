using System.IO;
using UnityEngine;

namespace Prinelix
{
    public static class FilePath
    {
        // Asset bundles ship in the data folder's AssetBundles folder.
        public static string ASSET_BUNDLES_FOLDER => Path.Combine(Application.dataPath, "AssetBundles");
    }
}
