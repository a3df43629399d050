using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.UI
{
    // Item icons by crafting type, small (menus) and medium (hotbar). An icon is read from
    // Resources/Icons/<Small|Medium>/<attribute>_<type> the first time it is asked for (art that is
    // not shipped loads blank) and kept; others may register their own in the tables.
    public static class Icons
    {
        private static Dictionary<CraftingType, Sprite> _smallIcons = new Dictionary<CraftingType, Sprite>();
        private static Dictionary<CraftingType, Sprite> _mediumIcons = new Dictionary<CraftingType, Sprite>();

        public static Sprite GetSmallIcon(AttributeType attributeType, InteractiveType interactiveType)
        {
            return GetIcon(_smallIcons, "Small", attributeType, interactiveType);
        }

        public static Sprite GetMediumIcon(AttributeType attributeType, InteractiveType interactiveType)
        {
            return GetIcon(_mediumIcons, "Medium", attributeType, interactiveType);
        }

        private static Sprite GetIcon(Dictionary<CraftingType, Sprite> icons, string size, AttributeType attributeType, InteractiveType interactiveType)
        {
            var key = new CraftingType(attributeType, interactiveType);
            if (!icons.TryGetValue(key, out Sprite icon) || !icon)
            {
                icon = Resources.Load<Sprite>("Icons/" + size + "/" + attributeType + "_" + interactiveType);
                icons[key] = icon;
            }
            return icon;
        }
    }
}
