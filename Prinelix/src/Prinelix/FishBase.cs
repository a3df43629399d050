/*
 * A base for fish that sit in a spatial cell system, can be hooked and caught, and are saved as a
 * prefab id plus position. Start registers the fish with FishingManager. A cell later calls
 * Subscribe, which switches the renderer on and forwards the cell's LOD changes into the
 * template's mesh and material. Other components such as movement listen to the Subscribed,
 * LodChanged and Hooked events. On destroy, Destroyed is raised first and then every event is
 * cleared before the fish unregisters.
 */
using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	public abstract class FishBase : MonoBehaviour, IFishable, IFishRenderer, ICellObject, ISaveable
	{
		public event Action<ICell> Subscribed;
		public event Action<int> LodChanged;
		public event Action<bool> Hooked;
		public event Action<ICellObject> Freed;
		public event Action<ICellObject> Destroyed;

		private ICell _cell;

		[SerializeField] private FishingData _fishingData;
		[SerializeField] private RenderableWithLods _fishTemplate;
		[SerializeField] private FishRendererBase _renderer;
		/// <summary>
		/// The field initializer gives each new instance a fresh GUID string, and Load replaces it
		/// with the saved id.
		/// </summary>
		[SerializeField] private string _prefabId = Guid.NewGuid().ToString();

		public abstract bool CheckPositionInBounds(Vector3 position);
		public abstract bool CheckPositionInInterestRadius(Vector3 position);
		public abstract Bounds GetBounds();

		protected ICell Cell => _cell;
		public string PrefabId => _prefabId;
		public FishingData FishingData => _fishingData;
		public RenderableWithLods FishTemplate => _fishTemplate;
		public FishRendererBase Renderer => _renderer;

		protected virtual void Start()
		{
			FishingManager.Instance?.Add(this);
		}

		protected virtual void OnDestroy()
		{
			Destroyed?.Invoke(this);
			// Clearing the events after raising Destroyed drops the references to all listeners,
			// so no handler is called after destruction.
			Destroyed = null;
			Subscribed = null;
			LodChanged = null;
			Hooked = null;
			Freed = null;

			FishingManager.Instance?.Remove(this);
		}

		void ICellObject.Subscribe(ICell cell)
		{
			_cell = cell;
			_cell.LodChanged += Cell_LodChanged;
			Subscribed?.Invoke(cell);

			_renderer.SetActive(true);
		}

		void ICellObject.Unsubscribe(ICell cell)
		{
			// Ignores calls for a cell other than the current one, so a stale unsubscribe can't
			// detach the fish from its newer cell.
			if(cell == null || cell != _cell)
				return;

			_cell.LodChanged -= Cell_LodChanged;
			_cell = null;
		}

		void ICellObject.Destroy()
		{
			BravaNia.Destroy(gameObject);
		}

		public void Free()
		{
			Freed?.Invoke(this);
		}

		protected virtual void Cell_LodChanged(int lod)
		{
			// SetLod clamps to the last available level, so the mesh and material read next always
			// come from an existing entry.
			FishTemplate.SetLod(lod);

			_renderer.SetMesh(FishTemplate.Renderable.Mesh);
			_renderer.SetMaterial(FishTemplate.Renderable.Material);

			LodChanged?.Invoke(lod);
		}

		public virtual void Hook(bool hooked)
		{
			// The fish is hidden while hooked and shown again when released.
			_renderer.SetActive(!hooked);

			Hooked?.Invoke(hooked);
		}

		public virtual void Catch()
		{
			Free();
		}

		public virtual JObject Save()
		{
			var data = new JObject();
			data.AddField("Id", _prefabId);
			data.AddField("Pos", JSerializer.Serialize(transform.position));
			return data;
		}

		public virtual void Load(JObject data)
		{
			// Expects both "Id" and "Pos" fields, the keys written by Save.
			_prefabId = data.GetField("Id").GetValue<string>();
			transform.position = JSerializer.Deserialize<Vector3>(data.GetField("Pos"));
		}
	}
}
