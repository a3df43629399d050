/*
 * Makes a ragdoll object skinnable and adds its ragdoll pose and skinning state to the base save
 * data. Save writes two sections, "Ragdolls" and "Skinnable", from SaveRagdoll and SaveSkinnable.
 * Load restores the base object first, then applies the skinning state at once. The ragdoll pose
 * is queued rather than applied directly.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine.Events;

public class InteractiveObject_RAGDOLL : InteractiveObject, IRagdoll, ISkinnable
{
    [Header("SKINNING")]
    [SerializeField]
    private SkinningRewardType _meatType;

    [SerializeField]
    private SkillType _skillRequired;

    [SerializeField]
    private bool _canSkin;

    [SerializeField]
    private int _quantity;

    [SerializeField]
    private int _leatherQuantity;

    [SerializeField]
    private UnityEvent _onSkinned;

    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private RagdollChild[] _ragdollChildren;

    public SkinningRewardType MeatType { get { return _meatType; } }

    public SkillType SkillRequired { get { return _skillRequired; } }

    public bool CanSkin { get { return _canSkin; } set { _canSkin = value; } }

    public int Quantity { get { return _quantity; } }

    public int LeatherQuantity { get { return _leatherQuantity; } set { _leatherQuantity = value; } }

    /// <summary>
    /// Counts how many times it was skinned; saved with the skinnable data.
    /// </summary>
    public int Skinned { get; set; }

    public int FailedAttempts { get; set; }

    public UnityEvent OnSkinned { get { return _onSkinned; } }

    public RagdollChild[] RagdollChildren { get { return _ragdollChildren; } }

    public override JObject Save()
    {
        var json = base.Save();

        // The keys written here must match the ones Load reads, or that section is skipped on
        // load.
        var ragdoll = this.SaveRagdoll();
        json.AddField("Ragdolls", ragdoll);

        var skinned = this.SaveSkinnable();
        json.AddField("Skinnable", skinned);

        return json;
    }

    public override void Load(JObject data)
    {
        // Base data is restored before either optional section is read.
        base.Load(data);

        // Both sections are optional so older saves load.
        var skinData = data.GetField("Skinnable");
        if (skinData != null)
        {
            this.LoadSkinnable(skinData);
        }

        // The lambda captures ragdollData, so the parsed ragdoll data stays alive until the queued
        // physical loading step runs.
        var ragdollData = data.GetField("Ragdolls");
        if (ragdollData != null)
        {
            // The ragdoll pose is applied later in the physical loading pass, after the other
            // objects are loaded.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(() => this.LoadRagdoll(ragdollData));
        }
    }
}
