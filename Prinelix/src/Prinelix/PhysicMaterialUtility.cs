using System;

namespace Prinelix
{
    public static class PhysicMaterialUtility
    {
        // Words in a physic material's name and what a projectile does on it: it sticks in soft
        // things, breaks on hard ones, breaks but still hurts on armour; anything else (or no
        // material) lets it fly on.
        private static readonly (string Word, PhysicMaterialPenetration Penetration)[] MATERIALS =
        {
            ("wood", PhysicMaterialPenetration.STICK),
            ("flesh", PhysicMaterialPenetration.STICK),
            ("dirt", PhysicMaterialPenetration.STICK),
            ("sand", PhysicMaterialPenetration.STICK),
            ("grass", PhysicMaterialPenetration.STICK),
            ("leaf", PhysicMaterialPenetration.STICK),
            ("cloth", PhysicMaterialPenetration.STICK),
            ("rock", PhysicMaterialPenetration.BREAK),
            ("stone", PhysicMaterialPenetration.BREAK),
            ("metal", PhysicMaterialPenetration.BREAK),
            ("shell", PhysicMaterialPenetration.BREAK_DAMAGE),
            ("armor", PhysicMaterialPenetration.BREAK_DAMAGE),
            ("armour", PhysicMaterialPenetration.BREAK_DAMAGE)
        };

        public static PhysicMaterialPenetration GetPenetration(string physicMaterialName)
        {
            if (!string.IsNullOrEmpty(physicMaterialName))
            {
                foreach (var material in MATERIALS)
                {
                    if (physicMaterialName.IndexOf(material.Word, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return material.Penetration;
                    }
                }
            }
            return PhysicMaterialPenetration.THROUGH;
        }
    }
}
