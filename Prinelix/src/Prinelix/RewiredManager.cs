/*
 * Before the first scene loads, adds keyboard and mouse controller maps to every Rewired player.
 * The maps are built as Rewired map XML from the DEFAULT_MAPS table. GetDefaultMaps splits the
 * table into mouse and keyboard entries by KeyCode, groups each side by map category and writes
 * one XML map per category. Initialize then hands each list to the matching controller type with
 * layout 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Rewired;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The game's input set-up: its Rewired actions by name and the keyboard and mouse maps every
    /// player starts with. Maps the player saved in the options replace these when the options load.
    /// </summary>
    public static class RewiredManager
    {
        /// <summary>
        /// The numbers go into the maps as actionId, so each has to match the action's id in the
        /// Rewired set-up; ids not listed here get no default binding.
        /// </summary>
        public enum Actions
        {
            Move_Horizontal = 0,
            Move_Vertical = 1,
            Look_Horizontal = 2,
            Look_Vertical = 3,
            Jump = 4,
            Crouch = 5,
            Sprint = 6,
            Use = 7,
            Use_Secondary = 8,
            Interact = 9,
            Drop = 10,
            Watch = 11,
            Crafting = 12,
            Hands = 17,
            Switch_Item = 29,
            Cancel_Inventory = 31,
            Watch_Next = 34,
            Previous_Category = 35,
            Next_Category = 36,
            Quit = 39,
            Watch_Previous = 40,
            Vehicle_Up = 57,
            Vehicle_Down = 58,
            Vehicle_Steer = 64,
        }

        // Map categories: gameplay, menus, the raised watch, vehicles and lighting a fire. A mouse
        // button is written as its KeyCode (Mouse0 is the left button).
        private static readonly (int Category, Actions Action, KeyCode Key, bool Negative)[] DEFAULT_MAPS =
        {
            (0, Actions.Move_Horizontal, KeyCode.D, false), (0, Actions.Move_Horizontal, KeyCode.A, true),
            (0, Actions.Move_Horizontal, KeyCode.RightArrow, false), (0, Actions.Move_Horizontal, KeyCode.LeftArrow, true),
            (0, Actions.Move_Vertical, KeyCode.W, false), (0, Actions.Move_Vertical, KeyCode.S, true),
            (0, Actions.Move_Vertical, KeyCode.UpArrow, false), (0, Actions.Move_Vertical, KeyCode.DownArrow, true),
            (0, Actions.Jump, KeyCode.Space, false), (0, Actions.Crouch, KeyCode.C, false),
            (0, Actions.Sprint, KeyCode.LeftShift, false), (0, Actions.Use, KeyCode.Mouse0, false),
            (0, Actions.Use_Secondary, KeyCode.Mouse1, false), (0, Actions.Interact, KeyCode.E, false),
            (0, Actions.Drop, KeyCode.G, false), (0, Actions.Watch, KeyCode.R, false), (0, Actions.Hands, KeyCode.H, false),
            (0, Actions.Switch_Item, KeyCode.Q, false), (0, Actions.Crafting, KeyCode.Tab, false),
            (0, Actions.Quit, KeyCode.Escape, false),
            (4, Actions.Cancel_Inventory, KeyCode.Tab, false), (4, Actions.Previous_Category, KeyCode.Q, false),
            (4, Actions.Next_Category, KeyCode.E, false), (4, Actions.Quit, KeyCode.Escape, false),
            ((int)ControllerMapPriority.UIWatch, Actions.Watch, KeyCode.R, false),
            ((int)ControllerMapPriority.UIWatch, Actions.Watch_Next, KeyCode.E, false),
            ((int)ControllerMapPriority.UIWatch, Actions.Watch_Previous, KeyCode.Q, false),
            (10, Actions.Move_Horizontal, KeyCode.D, false), (10, Actions.Move_Horizontal, KeyCode.A, true),
            (10, Actions.Move_Vertical, KeyCode.W, false), (10, Actions.Move_Vertical, KeyCode.S, true),
            (10, Actions.Interact, KeyCode.E, false), (10, Actions.Vehicle_Up, KeyCode.Space, false),
            (10, Actions.Vehicle_Down, KeyCode.C, false), (10, Actions.Vehicle_Steer, KeyCode.D, false),
            (10, Actions.Vehicle_Steer, KeyCode.A, true),
            (13, Actions.Use, KeyCode.Mouse0, false), (13, Actions.Jump, KeyCode.Space, false), (13, Actions.Quit, KeyCode.Escape, false),
        };

        /// <summary>
        /// With BeforeSceneLoad, Unity runs this once at start-up, before the first scene's objects
        /// wake, so the maps are in place before any player is created.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            // Every Rewired player gets the same default maps.
            foreach (Rewired.Player player in ReInput.players.Players)
            {
                // One table feeds both controllers: false keeps the keyboard entries, true keeps
                // the mouse ones.
                player.controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, GetDefaultMaps(false));
                player.controllers.maps.AddMapsFromXml(ControllerType.Mouse, 0, GetDefaultMaps(true));
            }
        }

        // One map XML per category; only the gameplay maps start enabled.
        private static IEnumerable<string> GetDefaultMaps(bool mouse)
        {
            // An entry counts as mouse when its KeyCode is Mouse0 or higher, so the mouse side
            // gets two maps: category 0 (Mouse0, Mouse1) and category 13 (Mouse0). For a mouse
            // button, elementIdentifierId is its offset from Mouse0 (Mouse1 gives 1) and no
            // keyboardKeyCode is written; a key uses its KeyCode value. Negative entries push the
            // axis the other way, so A drives Move_Horizontal negative and D positive. Only
            // category 0 starts enabled, and formatting is off so each map is one line.
            return DEFAULT_MAPS.Where(entry => (entry.Key >= KeyCode.Mouse0) == mouse).GroupBy(entry => entry.Category).Select(category =>
                new XElement(mouse ? "MouseMap" : "KeyboardMap",
                    new XElement("categoryId", category.Key),
                    new XElement("layoutId", 0),
                    new XElement("enabled", category.Key == 0),
                    new XElement("buttonMaps", category.Select(entry => new XElement("ActionElementMap",
                        new XElement("actionId", (int)entry.Action),
                        new XElement("elementIdentifierId", mouse ? entry.Key - KeyCode.Mouse0 : (int)entry.Key),
                        mouse ? null : new XElement("keyboardKeyCode", entry.Key),
                        new XElement("axisContribution", entry.Negative ? "Negative" : "Positive"))))).ToString(SaveOptions.DisableFormatting));
        }
    }
}
