/*
 * Bait for the types listed in Predetors. On a Player-tagged object it survives attacks and, when
 * the shark setting is 0, is ready from the start. BaitAttacked spawns optional particles parented
 * to the bait so they follow it, and BaitDestroy removes the bait only when destroyAfterAttack is
 * set.
 */
using UnityEngine;
using StrandedMod.Settings;

public class PiscusBait : MonoBehaviour
{
    public bool beingPursude = false;

    public bool destroyAfterAttack = true;

    public PiscusInspectionManager.PiscusType[] Predetors;

    public bool baitReady = false;

    public GameObject attackedParticles;
    private GameObject spawnedObject;
    public void Start()
    {
        if (this.gameObject.tag == "Player")
        {
            destroyAfterAttack = false;
            if (ModSettingsManager.ModSettings.GeneralSettings.SharkSettings == 0) baitReady = true;
        }
    }

    public void BaitAttacked()
    {
        if(attackedParticles)
        {
            spawnedObject = GameObject.Instantiate(attackedParticles, this.transform.position, Quaternion.identity);
            spawnedObject.transform.parent = this.transform;
        }
    }

    public void BaitDestroy()
    {
        if(destroyAfterAttack)
        {
            Destroy(this.gameObject);
        }
    }

}
