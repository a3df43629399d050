/*
 * Snake hit target: damage notifies the snake before the base handling, and Destroy swaps the
 * snake for a ragdoll that takes over its pose and stuck projectiles. Its own copy helpers look
 * names up anywhere in a hierarchy rather than among direct children, and Load caps restored
 * health.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using UnityEngine;

public class InteractiveObject_SNAKE : InteractiveObject
{
	[Prinelix.PREFAB_PROCESSOR_GetComponent]
	[SerializeField]
	private Snake _snake;

	[SerializeField]
	private InteractiveObject_RAGDOLL _ragdollPrefab;

	public override void Damage(float damage)
	{
		_snake.TakeDamage();

		base.Damage(damage);
	}

	public override void Destroy()
	{
		CreateRagdoll();
		Destroy(this.gameObject);
	}

	private void CreateRagdoll()
	{
		var ragdoll = UnityEngine.Object.Instantiate(_ragdollPrefab);
		ragdoll.transform.position = this.transform.position;
		CopyTransformsRecurse(this.transform, ragdoll.transform);
		CopyProjectiles(this.transform, ragdoll.transform, ragdoll);
	}

	private void CopyTransformsRecurse(Transform source, Transform destination)
	{
		destination.position = source.position;
		destination.rotation = source.rotation;

		foreach (Transform t in destination)
		{
			// Looks the name up anywhere under the snake's root, not under source, so a repeated
			// name resolves to its first depth-first match.
			var value = this.transform.FindInChildren(t.name);

			if(value)
			{
				CopyTransformsRecurse(value, t);
			}
		}
	}

	public void CopyProjectiles(Transform source, Transform destination, BaseObject owner)
	{
		ProjectileObject[] projectiles = this.transform.GetComponentsInChildren<ProjectileObject>(true);

		for(int i = 0; i < projectiles.Length; i++)
		{
			var p = projectiles[i];

			// Inactive projectiles are included; each moves to the ragdoll node named like its
			// current parent, and those with no such node stay on the snake.
			var value = destination.FindInChildren(p.transform.parent.name);

			if (value != null)
			{
				p.transform.parent = null;
				p.TransformParent = value;
				p.Parent();
				p.ProjectileMovement.Attached = owner;
			}
		}
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		// Hotfix. Previous patch iteration used HealthPoints
		if(this.HealthPoints > 40.0f)
		{
			this.HealthPoints = 40.0f;
			this.OriginalHealthPoints = 40.0f;
		}
	}
}
