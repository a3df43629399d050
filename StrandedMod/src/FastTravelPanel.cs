using Prinelix;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    // One button per zone of the world under "Content". A click puts the local player above the
    // zone's centre, on its terrain or at the sea surface when that lies under water, and closes the
    // window.
    public class FastTravelPanel : MonoBehaviour
    {
        private Transform content;

        private void Awake()
        {
            content = transform.SearchTransform("Content");
        }

        // Made again on every open, as each game has its own world.
        private void OnEnable()
        {
            BravaNia.DestroyAllChildren(content);
            StrandedWorld world = FindObjectOfType<StrandedWorld>();
            if (world == null || world.Zones == null)
                return;

            foreach (Zone zone in world.Zones)
            {
                if (zone == null)
                    continue;
                string zoneName = string.IsNullOrEmpty(zone.ZoneName) ? zone.gameObject.name : zone.ZoneName;
                GameObject button = Instantiate(LoadAssetBundle.SpawnMenuButton, content, false);
                button.name = zoneName;
                button.GetComponentInChildren<Text>().text = zoneName + " (" + zone.Biome + ")";
                button.GetComponent<Button>().onClick.AddListener(() => Travel(zone));
            }
        }

        private static void Travel(Zone zone)
        {
            if (PlayerRegistry.LocalPlayer == null)
                return;

            Vector3 position = zone.WorldPosition;
            float ground = zone.Terrain != null ? zone.Terrain.SampleHeight(position) + StrandedWorld.TERRAIN_Y_POSITION : 0f;
            position.y = Mathf.Max(ground, 0f) + 2f;
            PlayerRegistry.LocalPlayer.Movement.transform.position = position;
            ModContainer.Hide();
        }
    }
}
