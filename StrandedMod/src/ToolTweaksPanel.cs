/*
 * Lets the player edit the tool in hand through UI sliders and toggles for damage, durability,
 * usability and whether it deals damage. Awake finds the four child controls by name and wires
 * their listeners, which write straight to the held InteractiveObject. The private _damage field
 * is set through reflection. Initialize, called from outside, refreshes the labels and toggles,
 * then LoadDefault pulls the object's current values into the sliders and records each object's
 * first-seen damage.
 */
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StrandedMod;

public class ToolTweaksPanel : MonoBehaviour
{
    /// <summary>
    /// Keyed by held object; the first damage value LoadDefault sees for an object is kept, and
    /// GetValue reads it back.
    /// </summary>
    private readonly Dictionary<InteractiveObject, float> damageDictionary = new();
    private RectTransform damageHolder;
    private RectTransform durablaityHolder;
    private Toggle canUseToggle;
    private Toggle canDamageToggle;

    /// <summary>
    /// Goes through PlayerRegistry's local player, while CanUse and GetValue go through
    /// Singleton&lt;Holder&gt;. Returns null when the holder has no current object or that object
    /// has no InteractiveObject.
    /// </summary>
    private static InteractiveObject HoldingObject =>
        PlayerRegistry.LocalPlayer.Holder.CurrentObject != null
            ? PlayerRegistry.LocalPlayer.Holder.CurrentObject.gameObject.GetComponent<InteractiveObject>()
            : null;

    private float GetValue()
    {
        // Throws KeyNotFoundException if LoadDefault has not yet recorded this object.
        var obj = Singleton<Holder>.Instance.CurrentObject.gameObject.GetComponent<InteractiveObject>();
        return damageDictionary[obj];
    }

    private void Awake()
    {
        damageHolder = transform.SearchTransform<RectTransform>("DamageHolder");
        durablaityHolder = transform.SearchTransform<RectTransform>("DurabalityHolder");
        canUseToggle = transform.SearchTransform<Toggle>("CanUseToggle");
        canDamageToggle = transform.SearchTransform<Toggle>("CanDamageToggle");

        // Each slider change relabels and writes the value, but the guard skips both while there
        // is no inventory or nothing is held, so the label can lag behind the slider.
        damageHolder.GetComponentInChildren<Slider>().onValueChanged.AddListener(value =>
        {
            if (Singleton<Inventory>.Instance == null ||
                PlayerRegistry.LocalPlayer.Holder.CurrentObject == null) return;

            damageHolder.GetComponentInChildren<Text>().text = $"{"Damage".ColorUppercase("FFFFFF")} : {value}";
            // The private _damage field is written by name through reflection, so renaming that
            // field in InteractiveObject breaks this line.
            typeof(InteractiveObject).SetPrivateFieldValue(HoldingObject, "_damage", value);
        });

        durablaityHolder.GetComponentInChildren<Slider>().onValueChanged.AddListener(value =>
        {
            if (Singleton<Inventory>.Instance == null ||
                PlayerRegistry.LocalPlayer.Holder.CurrentObject == null) return;

            durablaityHolder.GetComponentInChildren<Text>().text = $"{"Durabality".ColorUppercase("FFFFFF")} : {value}";
            HoldingObject.DurabilityPoints = value;
        });

        canUseToggle.onValueChanged.AddListener(CanUse);
        canDamageToggle.onValueChanged.AddListener(value =>
        {
            if (Singleton<Inventory>.Instance == null || HoldingObject == null) return;
            HoldingObject.CanDamage = value;
        });
    }

    private void CanUse(bool value)
    {
        if (Singleton<Inventory>.Instance == null ||
            PlayerRegistry.LocalPlayer.Holder.CurrentObject == null) return;

        // Applies only when turning on a currently unusable object. Durability resets to 100,
        // damage resets to 50 if the damage toggle is on, and three animation fields get hold
        // animations, all before CanUse is flipped.
        if (!Singleton<Holder>.Instance.CurrentObject.gameObject.GetComponent<InteractiveObject>().CanUse && value)
        {
            // The chained assignment sets DurabilityPoints to 100 and then the slider to that
            // value; if the slider held another value, this fires the durability listener.
            durablaityHolder.GetComponentInChildren<Slider>().value = Singleton<Holder>.Instance.CurrentObject.gameObject.GetComponent<InteractiveObject>().DurabilityPoints = 100;
            if (canDamageToggle.isOn)
            {
                damageHolder.GetComponentInChildren<Slider>().value = 50;
                typeof(InteractiveObject).SetPrivateFieldValue(Singleton<Holder>.Instance.CurrentObject
                    .gameObject.GetComponent<InteractiveObject>(), "_damage", 50);
            }

            typeof(InteractiveObject).SetPrivateFieldValue(Singleton<Holder>.Instance.CurrentObject.gameObject
                .GetComponent<InteractiveObject>(), "_idle", AnimationType.ATTACK_SECONDARY_1_HOLD);
            typeof(InteractiveObject).SetPrivateFieldValue(Singleton<Holder>.Instance.CurrentObject.gameObject
                .GetComponent<InteractiveObject>(), "_primary", AnimationType.ATTACK_SECONDARY_3_HOLD);
            typeof(InteractiveObject).SetPrivateFieldValue(Singleton<Holder>.Instance.CurrentObject.gameObject
                .GetComponent<InteractiveObject>(), "_primaryOnObject", AnimationType.ATTACK_SECONDARY_4_HOLD);
        }

        // Runs on every toggle change, so both flags are switched off as well as on.
        HoldingObject.CanUse = value;
        HoldingObject.CanUseOnObjects = value;
    }

    public void Initialize()
    {
        // Acts only when this panel is its parent's ninth child (sibling index 8); at any other
        // position the call does nothing.
        if (transform.GetSiblingIndex() != 8)
            return;

        if (Singleton<Inventory>.Instance == null ||
            PlayerRegistry.LocalPlayer.Holder.CurrentObject == null) return;
        var damageSlider = damageHolder.GetComponentInChildren<Slider>();
        damageHolder.GetComponentInChildren<Text>().text = $"{"Damage : ".ColorUppercase("FFFFFF")}{damageSlider.value}";
        var durabalitySlider = durablaityHolder.GetComponentInChildren<Slider>();
        durablaityHolder.GetComponentInChildren<Text>().text = $"{"Durabality : ".ColorUppercase("FFFFFF")}{durabalitySlider.value}";

        if (HoldingObject != null)
        {
            canUseToggle.isOn = HoldingObject.CanUse;
            canDamageToggle.isOn = HoldingObject.CanDamage;
        }

        // If LoadDefault gives the sliders different values, setting them fires their listeners,
        // which rewrite the labels with the loaded values.
        LoadDefault();
    }

    private void LoadDefault()
    {
        // Records damage only the first time an object is seen, so later slider edits don't
        // replace the stored original.
        if (!damageDictionary.ContainsKey(HoldingObject))
            damageDictionary.Add(HoldingObject, HoldingObject.damage);

        damageHolder.GetComponentInChildren<Slider>().value = HoldingObject.damage;
        durablaityHolder.GetComponentInChildren<Slider>().value = HoldingObject.DurabilityPoints;
    }
}
