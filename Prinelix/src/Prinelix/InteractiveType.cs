/*
 * Each member's numeric value is its position in the list. INVALID is set to -1 and None follows
 * as 0, so CONTAINER is 1, Mine is 23, WELL_MADE_LEATHER is 33 and ANIMALS_BIRD is 54. The
 * non-empty descriptions are all different, so no display name belongs to two types. Reordering or
 * inserting members shifts every value after the change.
 */
namespace Prinelix
{
    // What an item is. The description is the display name that follows the item's attribute, as in
    // "Crude Axe". INVALID and None come first so the others count up from 1; new types go at the end
    // so saved names and values keep their meaning.
    public enum InteractiveType
    {
        /// <summary>
        /// INVALID is the only value given explicitly; each later member takes the previous value
        /// plus one.
        /// </summary>
        [Description("")]
        INVALID = -1,
        /// <summary>
        /// None and INVALID are the only two members that share a description.
        /// </summary>
        [Description("")]
        None,
        [Description("Container")]
        CONTAINER,
        [Description("Crab")]
        ANIMALS_CRAB,
        [Description("Shark")]
        ANIMALS_SHARK,
        [Description("Shelter")]
        CRAFTING_BED_SHELTER,
        [Description("Stick")]
        CRAFTING_STICK,
        [Description("Rock")]
        CRAFTING_ROCK,
        [Description("Lashing")]
        CRAFTING_LASHING,
        [Description("Coconut Flask")]
        FOOD_COCONUT_FLASK,
        [Description("Green Coconut")]
        FOOD_COCONUT_GREEN,
        [Description("Water Bottle")]
        FOOD_WATER_BOTTLE,
        [Description("Water Skin")]
        FOOD_WATER_SKIN,
        [Description("Smoked Meat")]
        MEAT_SMOKED_SMALLYET,
        [Description("Aloe")]
        MEDICAL_ALOE,
        [Description("Aloe Salve")]
        MEDICAL_ALOE_SALVE,
        [Description("Antibiotics")]
        MEDICAL_ANTIBIOTICS,
        [Description("Antidote")]
        MEDICAL_ANTIDOTE,
        [Description("Bandage")]
        MEDICAL_BANDAGE,
        [Description("Breath Boost")]
        MEDICAL_BREATH_BOOST,
        [Description("Gauze")]
        MEDICAL_GAUZE,
        [Description("Morphine")]
        MEDICAL_MORPHINE,
        [Description("Shark Repellent")]
        MEDICAL_REPELLENT,
        [Description("Vitamins")]
        MEDICAL_VITAMINS,
        /// <summary>
        /// Mine is written in mixed case, unlike its neighbours, and is value 23; it has to be
        /// referred to by that exact spelling.
        /// </summary>
        [Description("Mine")]
        Mine,
        [Description("AK-47")]
        TOOLS_AK47,
        [Description("Axe")]
        TOOLS_AXE,
        [Description("Bobber")]
        TOOLS_BOBBER,
        [Description("Bow Drill")]
        TOOLS_BOWDRILL,
        [Description("Bucket")]
        TOOLS_BUCKET,
        [Description("Hammer")]
        TOOLS_HAMMER,
        [Description("Kindling")]
        TOOLS_KINDLING,
        [Description("Knife")]
        TOOLS_KNIFE,
        [Description("Paddle")]
        TOOLS_PADDLE,
        /// <summary>
        /// WELL_MADE_LEATHER sits among the tools at value 33, and ANIMALS_FISH (35) comes after
        /// TOOLS_FISHINGROD (34). The values follow the order members were listed in, not their
        /// prefixes.
        /// </summary>
        [Description("Leather")]
        WELL_MADE_LEATHER,
        [Description("Fishing Rod")]
        TOOLS_FISHINGROD,
        [Description("Fish")]
        ANIMALS_FISH,
        [Description("Bow")]
        TOOLS_BOW,
        [Description("Arrow")]
        TOOLS_ARROW,
        [Description("Spear")]
        TOOLS_SPEAR,
        [Description("Flare Gun")]
        TOOLS_FLAREGUN,
        [Description("Boar")]
        ANIMALS_BOAR,
        [Description("Snake")]
        ANIMALS_SNAKE,
        [Description("Air Tank")]
        TOOLS_AIRTANK,
        [Description("Compass")]
        TOOLS_COMPASS,
        [Description("Lantern")]
        TOOLS_LANTERN,
        [Description("Flare")]
        TOOLS_FLARE,
        [Description("Label Maker")]
        TOOLS_LABELMAKER,
        [Description("Trophy")]
        MISC_TROPHY,
        [Description("Meat")]
        FOOD_MEAT,
        [Description("Rawhide")]
        CRAFTING_RAWHIDE,
        [Description("Log")]
        CRAFTING_LOG,
        [Description("Pick")]
        TOOLS_PICK,
        [Description("Hoe")]
        TOOLS_HOE,
        [Description("Potato")]
        FOOD_POTATO,
        /// <summary>
        /// ANIMALS_BIRD is the last member and the highest value, 54. A new type goes after it as
        /// 55.
        /// </summary>
        [Description("Bird")]
        ANIMALS_BIRD
    }
}
