/*
 * Spawns cached content in front of the camera on a middle-mouse click. A cached GameObject is
 * copied and pushed forward; otherwise a cached building path is matched against the crafting
 * combinations and handed to the local crafter to construct. isOver arms a spawn on middle-button
 * release and is cleared after a spawn, so at most one spawn happens per press, and the first
 * press needs an earlier release. Nothing spawns while the developer-mode crafter is placing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization;
using Newtonsoft.Json.Linq;
using Prinelix.Crafting;

namespace StrandedMod
{
    public class Spawner : MonoBehaviour
    {      
        public static readonly Dictionary<string, bool> MaxHealthDict = new Dictionary<string, bool>();
        public static GameObject CachedObject;
        public static string CachedBuildingObject;
        bool isOver;

        static bool IsPlacing
        {
            get
            {
                // Reads the crafter's private _isPlacing field by reflection; with no
                // developer-mode instance or no crafter it reports not placing.
                if (Singleton<DeveloperMode>.Instance == null || Singleton<DeveloperMode>.Instance.Player.Crafter == null) return false;
                return (bool)Singleton<DeveloperMode>.Instance.Player.Crafter.GetPrivateFieldValue<Crafter>("_isPlacing");
            }
        }

        void Update()
        {
            // Checked before the placing guard, so a release still arms a spawn during placement.
            if (Input.GetMouseButtonUp(2))
            {
                isOver = true;
            }

            if (IsPlacing) return;

            if (Input.GetMouseButtonDown(2) && isOver)
            {
                // A cached GameObject takes precedence over a cached building path.
                if (CachedObject != null)
                {
                    // The copy appears 1 unit ahead of the camera. With a Rigidbody it gets 2
                    // units per second of forward velocity; without one it is moved to 2 units
                    // ahead.
                    GameObject spawned = Instantiate(CachedObject, PlayerRegistry.LocalPlayer.PlayerCamera.transform.position + PlayerRegistry.LocalPlayer.PlayerCamera.transform.forward * 1f, Quaternion.identity);

                    if (spawned.GetComponent<Rigidbody>())
                    {
                        spawned.GetComponent<Rigidbody>().AddForce(PlayerRegistry.LocalPlayer.PlayerCamera.transform.forward * 2f, ForceMode.VelocityChange);
                    }
                    else
                    {
                        spawned.transform.position = PlayerRegistry.LocalPlayer.PlayerCamera.transform.position + PlayerRegistry.LocalPlayer.PlayerCamera.transform.forward * 2f;
                    }

                    isOver = false;
                }
                else if (!string.IsNullOrEmpty(CachedBuildingObject))
                {
                    CraftingCombination place = null;

                    // Every case-insensitive match overwrites place, so the last matching
                    // combination is the one used.
                    foreach (var item in CraftingCombinations.Combinations.Where(x => string.Equals(CachedBuildingObject, x.PrefabAssetPath, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        place = item;
                    }

                    // True sets the prefab's HealthPoints to its maximum when that maximum is
                    // positive; false sets it to 0. The prefab is found as the crafter finds it (the
                    // catalogue, else Resources) and is shared, so this affects later constructions
                    // from it.
                    if (MaxHealthDict.ContainsKey(CachedBuildingObject))
                    {
                        var prefab = (IConstructable)Crafter.FindPrefab(CachedBuildingObject);

                        float maxHealth = prefab.gameObject.GetComponent<Constructing>().MaximumHealthPoints;

                        prefab.HealthPoints = MaxHealthDict[CachedBuildingObject] && maxHealth > 0 ? maxHealth : 0;
                    }

                    if (place != null)
                    {
                        PlayerRegistry.LocalPlayer.Crafter.Construct(place);
                    }

                    // Cleared even when no combination matched, so a failed lookup still uses up
                    // the press.
                    isOver = false;
                }
            }
        }
    }
}
