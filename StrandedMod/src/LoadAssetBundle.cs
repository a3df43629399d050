/*
 * Loads the mod's asset bundle from the game's data folder in Awake and keeps its prefabs and icon
 * in static fields for other code to use. Unload(false) frees the bundle itself while the assets
 * already loaded stay valid, so the fields remain usable after it.
 */
using UnityEngine;

namespace StrandedMod
{
    public class LoadAssetBundle : MonoBehaviour
    {
        public static GameObject ModContainer;
        public static GameObject SpawnMenuButton, Ak47, Ak47Bullet, HitParticle;

        public static Sprite Ak47Icon;

        void Awake()
        {
            var assetBundle = AssetBundle.LoadFromFile(Application.dataPath + "/Resources/modcontainer");
            ModContainer = assetBundle.LoadAsset<GameObject>("ModContainerCanvas");
            SpawnMenuButton = assetBundle.LoadAsset<GameObject>("SMButtonHolder");
            Ak47 = assetBundle.LoadAsset<GameObject>("AK47");
            Ak47Bullet = assetBundle.LoadAsset<GameObject>("Ak47Bullet");
            HitParticle = assetBundle.LoadAsset<GameObject>("HitParticle");
            Ak47Icon = assetBundle.LoadAsset<Sprite>("icon_ak47");
            assetBundle.Unload(false);
        }
    }
}
