/*
 * A consumable medical item counted in doses. ValidatePrimary applies or removes a status effect
 * on the local player based on the item's type and reports whether that succeeded. Use takes one
 * dose, then empties or destroys the item once none are left.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

public class InteractiveObject_MEDICAL : ConstructionObject
{
    public override string GetHealth()
    {
        // For example, 3 doses shows "3 DOSES" and 1 shows "1 DOSE".
        return string.Format("{0} {1}", (int)DurabilityPoints, DurabilityPoints > 1 ? "DOSES" : "DOSE");
    }

    public override float GetHealthUnits()
    {
        return (int)Mathf.Clamp01(DurabilityPoints / OriginalDurabilityPoints);
    }

    public override bool ValidatePrimary(IBase obj)
    {
        // Types not listed below leave this false. Every branch acts on the local player, never on
        // obj.
        bool result = false;

        if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_MORPHINE)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.BROKEN_BONES);
        }
        else if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_BANDAGE || this.CraftingType.InteractiveType == InteractiveType.MEDICAL_GAUZE)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.BLEEDING);

            // Health is added only when bleeding was actually removed.
            if (result)
            {
                PlayerRegistry.LocalPlayer.Statistics.AddHealth(200f);
            }
        }
        else if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_ANTIBIOTICS || this.CraftingType.InteractiveType == InteractiveType.MEDICAL_ANTIDOTE)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.POISON);
        }
        else if(this.CraftingType.InteractiveType == InteractiveType.MEDICAL_VITAMINS)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.ILLNESS);
        }
        else if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_ALOE_SALVE)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.SUNBLOCK);

            // Sunburn exposure resets only if sunblock was applied and the player has a Sunburn
            // effect.
            if (result)
            {
                var sunburn = PlayerRegistry.LocalPlayer.Statistics.GetPlayerEffect<Sunburn>();

                if (sunburn != null)
                {
                    sunburn.ResetExposure();
                }
            }
        }
        else if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_BREATH_BOOST)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BOOST_BREATH);
        }
        else if (this.CraftingType.InteractiveType == InteractiveType.MEDICAL_REPELLENT)
        {
            result = PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.SHARK_REPELLENT);

            if (result)
            {
                // Whether poison is removed here doesn't change the returned result.
                PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.POISON);
            }
        }

        return result;
    }

    public override void Use(IPlayer player)
    {
        base.Use(player);

        DurabilityPoints -= 1.0f;

        if (DurabilityPoints <= 0.0f)
        {
            // Items not destroyed on empty stay as an empty container. Durability is pinned to 0,
            // the empty name is shown, and both use flags are cleared so the item can't be used
            // again.
            if (!DestroyOnEmpty)
            {
                DurabilityPoints = 0.0f;

                DisplayName = EmptyDisplayName;
                CanUse = false;
                CanUseOnObjects = false;
            }
            else
            {
                this.Destroy();
            }
        }
    }
}
