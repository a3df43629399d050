/*
 * Build preview object. It copies a craftable's mesh and textures onto its own renderer and
 * enables the collider matching the craftable's collider type. Trigger enters and exits then
 * update Colliding, skipping any contact tagged NoBuildingCollision. Initialize must run before
 * the trigger handlers, because they read the active collider.
 */
using Prinelix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Ghost: MonoBehaviour
	{
		[SerializeField]
		private Material _material;
		[SerializeField]
		private MeshFilter _meshFilter;
		[SerializeField]
		private MeshRenderer _meshRenderer;
		[SerializeField]
		private BoxCollider _universalCollider;

		private Dictionary<GhostCollider.ColliderType, GameObject> _ghostColliders = new Dictionary<GhostCollider.ColliderType, GameObject>();
		private Condition _colliding;
		private GameObject _activeCollider;

		public Condition Colliding { get { return _colliding; } protected set { _colliding = value; } }

		private void Awake()
		{
			// Inactive children are included. Each collider type may appear only once, or
			// Dictionary.Add throws.
			GhostCollider[] ghostColliders = GetComponentsInChildren<GhostCollider>(true);

			foreach (var ghostCollider in ghostColliders)
			{
				_ghostColliders.Add(ghostCollider.Type, ghostCollider.gameObject);
			}
		}

		public void Enable()
		{
			gameObject.SetActive(true);
		}

		public void Disable()
		{
			gameObject.SetActive(false);
		}

		public bool Initialize(ICraftable craftable)
		{
			DisableAllColliders();

			// The proxy must be set up before the collider, because the NONE collider is sized
			// from the ghost mesh's bounds.
			InitializeGhostProxy(craftable);
			InitializeCollider(craftable);

			// A new Condition replaces the old one, so overlaps counted for a previous craftable
			// do not carry over.
			Colliding = new Condition();

			return true;
		}

		private void InitializeGhostProxy(ICraftable craftable)
		{
			var srcMats = craftable.GhostRenderer.sharedMaterials;
			var destMats = new Material[srcMats.Length];

			// One ghost material per source slot keeps submesh-to-material pairing intact; each
			// copy takes the source's main texture and normal map when present.
			for (int i = 0; i < srcMats.Length; i++)
			{
				destMats[i] = new Material(_material);

				Texture tex = srcMats[i].GetTexture("_MainTex");
				Texture nor = srcMats[i].GetTexture("_BumpMap");

				if (tex != null)
				{
					destMats[i].SetTexture("_MainTex", tex);
				}

				if (nor != null)
				{
					destMats[i].SetTexture("_BumpTex", nor);
				}
			}

			_meshRenderer.sharedMaterials = destMats;
			_meshFilter.sharedMesh = craftable.GhostMesh;
			_meshFilter.sharedMesh.RecalculateBounds();
		}

		private void InitializeCollider(ICraftable craftable)
		{
			_ghostColliders.TryGetValue(craftable.ColliderType, out _activeCollider);

			if (craftable.ColliderType == GhostCollider.ColliderType.NONE)
			{
				var col = _activeCollider.GetComponent<BoxCollider>();
				col.center = _meshFilter.sharedMesh.bounds.center;
				col.size = _meshFilter.sharedMesh.bounds.size;
			}

			// Copying the craftable's tag means a NoBuildingCollision craftable makes both trigger
			// handlers ignore all contacts.
			_activeCollider.gameObject.tag = craftable.gameObject.tag;
			_activeCollider.SetActive(true);
		}

		private void DisableAllColliders()
		{
			_universalCollider.gameObject.SetActive(false);

			foreach (var col in _ghostColliders)
			{
				col.Value.gameObject.SetActive(false);
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			// Enter and exit use the same tag filter, so every counted enter is paired with a
			// counted exit.
			if (_activeCollider.CompareTag("NoBuildingCollision") || collider.CompareTag("NoBuildingCollision"))
				return;

			_colliding++;
		}

		private void OnTriggerExit(Collider collider)
		{
			if (_activeCollider.CompareTag("NoBuildingCollision") || collider.CompareTag("NoBuildingCollision"))
				return;

			_colliding--;
		}
	}
}
