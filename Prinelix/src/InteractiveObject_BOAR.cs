/*
 * Boar hit target: damage notifies the boar before the base handling, and Destroy spawns the
 * ragdoll prefab, copies the boar's pose and stuck projectiles onto it, then removes the boar.
 */
using Prinelix;
using Prinelix.Utilities;

public class InteractiveObject_BOAR : InteractiveObject
{
	[Prinelix.PREFAB_PROCESSOR_GetComponent]
	[UnityEngine.SerializeField]
	private Boar _boar;

	[UnityEngine.SerializeField]
	private InteractiveObject _ragdoll;

	public override void Damage(float damage)
	{
		_boar.TakeDamage();

		base.Damage(damage);
	}

	public override void Destroy()
	{
		CreateRagdoll();
		BravaNia.Destroy(gameObject);
	}

	public void CreateRagdoll()
	{
		var ragdoll = UnityEngine.Object.Instantiate(_ragdoll);

		ragdoll.transform.position = this.transform.position;
		this.transform.CopyTransformsToRecursive(ragdoll.transform);
		this.transform.CopyProjectiles(ragdoll.transform, ragdoll);
	}
}
