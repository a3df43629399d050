/*
 * Forwards damage to the creature component. When destroyed, it swaps the object for a ragdoll
 * carcass that takes over its pose and projectiles.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;

public class InteractiveObject_PISCUS : InteractiveObject
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Piscus_Creature _piscusCreature;

    [SerializeField]
    private InteractiveObject_RAGDOLL _piscusCarcass;

    public override void Damage(float damage)
    {
        base.Damage(damage);
        _piscusCreature.ApplyDamage(damage);
    }

    public override void Destroy()
    {
        CreateRagdoll();
        // This resolves to Object.Destroy on the GameObject, not to a recursive call of this
        // override. The carcass is built first, while the source transforms still exist to copy
        // from.
        Destroy(this.gameObject);
    }

    private void CreateRagdoll()
    {
        var carcass = Instantiate(_piscusCarcass);
        carcass.transform.position = this.transform.position;

        this.transform.CopyTransformsToRecursive(carcass.transform);
        this.transform.CopyProjectiles(carcass.transform, carcass);
    }
}
