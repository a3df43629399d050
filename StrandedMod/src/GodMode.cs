/*
 * Lets the player switch the game's developer fly mode with Ctrl+Shift+G while the god mode
 * setting is on, and can also turn off the player's collisions with terrain, objects and
 * constructions. Update polls the keys each frame. SwitchMode flips the developer mode, sets
 * startInFlyMode from the resulting state, and applies or clears the collision overrides according
 * to AdvancedGodMode.
 */
using Prinelix;
using UnityEngine;
using StrandedMod.Settings;
using Object = UnityEngine.Object;

namespace StrandedMod
{
    public class GodMode : MonoBehaviour
    {
        /// <summary>
        /// Any code can set this, but only this class reads it. It is checked on each switch, so a
        /// change takes effect at the next key press rather than at once.
        /// </summary>
        public static bool AdvancedGodMode { private get; set; }

        void Update()
        {
            // With the setting off the shortcut does nothing, even while the component stays
            // enabled.
            if (!ModSettingsManager.ModSettings.GeneralSettings.GodMode)
                return;

            // GetKeyDown on G fires once per press while both modifiers are held, not on every
            // frame the keys stay down.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.G))
            {
                SwitchMode();
            }
        }

        static void SwitchMode()
        {
            Singleton<DeveloperMode>.Instance.SwitchModes();
            // This is read after SwitchModes, so it becomes the opposite of the state just
            // entered. If fly mode is now off, it is set to true and the shader value below is
            // applied.
            Singleton<DeveloperMode>.Instance.startInFlyMode = !Singleton<DeveloperMode>.Instance.InFlyMode;
            if (Singleton<DeveloperMode>.Instance.startInFlyMode)
                Shader.SetGlobalFloat("_BelowVisibility", 100);

            // The same seven layer pairs are set on every switch. True stops physics contacts
            // between the player layer and each listed layer; false restores them. The override
            // applies to the whole layer pair, not to single objects.
            if(AdvancedGodMode)
            {
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.TERRAIN_OBJECTS, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.TERRAIN, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.INTERACTIVE_TREES, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.INTERACTIVE_OBJECTS, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS_SMALL, true);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS_RAFTS, true);
            } else
            {
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.TERRAIN_OBJECTS, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.TERRAIN, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.INTERACTIVE_TREES, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.INTERACTIVE_OBJECTS, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS_SMALL, false);
                Physics.IgnoreLayerCollision (Layers.PLAYER, Layers.CONSTRUCTIONS_RAFTS, false);
            }

        }
    }
}
