/*
 * Base component for saveable scene objects. It caches its Transform, builds a display name from
 * prefixes plus a stored name, and tracks health, destroying the object once health reaches zero.
 * Awake records the starting health, then Start attaches the object to a parent, by default the
 * world's dynamic save container. Save and Load write and read the transform, name and health
 * under matching keys. Load and custom-map loading both re-initialize the LOD controller.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Rendering;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Reflection;

namespace Prinelix
{
	public class BaseObject : SaveablePrefab, IBase, ICanBillboard
	{
		// Fields
		private Transform _transform;
		private Transform _transformParent;
		
		// SerializeFields
		[HideInInspector][SerializeField] private CraftingType _cType = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
		[SerializeField] private string _displayName;
		[SerializeField] private RaycastMode _raycastMode = RaycastMode.Rigidbody;
		[SerializeField] private bool _canParent = true;
		[SerializeField] private bool _isDamageable;
		[SerializeField] private float _healthPoints;
		[SerializeField] private AudioClip _damageSound;
		[PREFAB_PROCESSOR_GetComponent][SerializeField] private LodController _lodController;

		// Properties
		public new Transform transform
		{
			get
			{
				// Unity's object check is true for an unassigned or destroyed reference, so a
				// stale cache is fetched again.
				if ((!_transform))
					_transform = base.GetComponent<Transform>();
				return _transform;
			}
		}
		public Transform TransformParent
		{
			get => _transformParent;
			set => _transformParent = value;
		}
		public CraftingType CraftingType
		{
			get => _cType;
			set => _cType = value;
		}
		public RaycastMode RaycastMode
		{
			get => _raycastMode;
		}
		public string DisplayName
		{
			get
			{
				if (string.IsNullOrEmpty(_displayName))
				{
					// An empty stored name falls back to the GameObject name and keeps it, so the
					// fallback is taken only once.
					_displayName = gameObject.name;
				}
				// Prefixes are added on each read and never stored; for example, prefix "Cooked "
				// with name "Fish" gives "Cooked Fish".
				return DisplayNamePrefixes + _displayName;
			}
			set
			{
				_displayName = value;
				OnDisplayNameChanged();
			}
		}
		public string DisplayNamePrefixes { get; set; }
		protected virtual void OnDisplayNameChanged()
		{

		}
		public bool CanParent
		{
			get => _canParent;
			set => _canParent = value;
		}
		public bool IsDamageable
		{
			get => _isDamageable;
			set => _isDamageable = value;
		}
		public float HealthPoints
		{
			get => _healthPoints;
			set => _healthPoints = value;
		}
		[HideInInspector] public float OriginalHealthPoints { get; set; }
		public AudioClip DamageSound
		{
			get => _damageSound;
			set => _damageSound = value;
		}
		IBillboardController ICanBillboard.BillboardController
		{
			get => _lodController;
		}
		GameObject IBase.gameObject
		{
			get => base.gameObject;
		}

		// Methods
		protected virtual void Awake()
		{
			_transform = transform;
			// Records the serialized starting health before any Damage call lowers HealthPoints.
			OriginalHealthPoints = HealthPoints;
		}

		protected virtual void Start()
		{
			Parent();
		}

		public virtual void Parent()
		{
			// Objects that already have a parent stay where they are; only root-level objects get
			// attached.
			if (transform.parent == null)
			{
				if (_transformParent == null)
				{
					// With no parent set, this falls back to the world's dynamic save container;
					// if the world singleton is absent, the value stays null and the object
					// remains at root.
					_transformParent = Singleton<StrandedWorld>.Instance?.SaveDynamicContainer;
				}
				transform.parent = _transformParent;
			}
		}
		public virtual new void Destroy()
		{
			gameObject.Destroy();
		}
		public virtual void Damage(float damage)
		{
			Singleton<AudioManager>.Instance.PlaySound(_damageSound, 1f);
			HealthPoints -= damage;
			// The sound plays on every hit, but only health at or below zero destroys the object;
			// for example, 10 health hit for 10 ends at 0 and is destroyed.
			if (HealthPoints <= 0)
			{
				Destroy();
			}
		}
		public override JObject Save()
		{
			JObject data = base.Save();
			var transformData = JSerializer.Serialize(transform);
			// The transform block is keyed by the component's type name, the same key Load reads
			// back.
			data.AddField(transform.GetType().Name, transformData);
			data.AddField("displayName", JSerializer.Serialize(_displayName));
			data.AddField("healthPoints", JSerializer.Serialize(_healthPoints));
			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			var transformData = data.GetField(transform.GetType().Name);
			JSerializer.DeserializeInto(transformData, transform);
			
			string displayName = data.GetField("displayName").GetValue<string>();
			// Assigning through the setter runs OnDisplayNameChanged, while health below is
			// written straight to the field.
			DisplayName = displayName;

			float healthPoints = data.GetField("healthPoints").GetValue<float>();
			_healthPoints = healthPoints;

			// Runs after the transform is restored, and only when a LOD controller is assigned.
			_lodController?.Initialize();
		}

		public override void OnCustomMapLoaded()
		{
			base.OnCustomMapLoaded();
			_lodController?.Initialize();
		}

	}
}
