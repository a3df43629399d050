/*
 * Wraps a LandCrab component as an interactive object that is killed first and skinned afterwards.
 * While alive it takes damage only if the crab reference is set. Destroy on a living crab only
 * kills it, and a later Destroy on the corpse reaches the base removal. Kill and Load both turn it
 * into a draggable, pickupable, undamageable physics object. The alive flag and the skinning state
 * are saved and loaded with the base data.
 */
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
	public class InteractiveObject_CRAB : InteractiveObject, IKillable, IBase, IPhysical, IPickupable, IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, ISaveablePrefab, ISaveableReference, ISaveable, ISkinnable, IDisintegratable, INeedSkills
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private LandCrab _crab;

		[Header("SKINNING")]
		[SerializeField]
		private SkinningRewardType _meatType;

		[SerializeField]
		private SkillType _skillRequired;

		[SerializeField]
		private int _quantity;

		[SerializeField]
		private int _leatherQuantity;

		[SerializeField]
		private UnityEvent _onKilled;

		[SerializeField]
		private UnityEvent _onSkinned;

		private bool _isAlive = true;

		public SkinningRewardType MeatType => _meatType;

		public SkillType SkillRequired => _skillRequired;

		public bool IsAlive => _isAlive;

		public bool CanSkin
		{
			get
			{
				// Skinning is allowed exactly when the crab is dead; the setter ignores its value,
				// so CanSkin can't be forced.
				return !_isAlive;
			}
			set
			{
			}
		}

		public int Quantity => _quantity;

		public int LeatherQuantity
		{
			get
			{
				return _leatherQuantity;
			}
			set
			{
				_leatherQuantity = value;
			}
		}

		public int Skinned { get; set; }

		public int FailedAttempts { get; set; }

		public UnityEvent OnKilled => _onKilled;

		public UnityEvent OnSkinned => _onSkinned;

		protected override void Start()
		{
			Animation anim = _crab.anim;
			// The Death clip is set to play only once and is started before the base Start runs.
			anim["Death"].wrapMode = WrapMode.Once;
			anim.Play("Death");
			base.Start();
		}

		public override void Damage(float damage)
		{
			if (_crab != null)
			{
				base.Damage(damage);
			}
		}

		public override void Destroy()
		{
			// A first Destroy leaves the object in the scene as a corpse, and only a second call
			// removes it.
			if (IsAlive)
			{
				Kill();
			}
			else
			{
				base.Destroy();
			}
		}

		public void Kill()
		{
			_isAlive = false;
			if (_crab)
			{
				_crab.Kill();
			}
			NonKinematic = true;
			CanDrag = true;
			CanPickUp = true;
			IsDamageable = false;
			// Both the Unity parent and the TransformParent record are cleared before Parent()
			// runs and before OnKilled fires.
			base.transform.parent = null;
			base.TransformParent = null;
			Parent();
			OnKilled?.Invoke();
		}

		public override void EnablePhysics()
		{
			IPhysicalMixins.CheckRigidbody(this);
			base.EnablePhysics();
		}

		public override JObject Save()
		{
			JObject jObject = base.Save();
			jObject.AddField("IsAlive", _isAlive);
			JObject skinnable = this.SaveSkinnable();
			jObject.AddField("Skinnable", skinnable);
			return jObject;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			JObject isAlive = data.GetField("IsAlive");
			// A save without an IsAlive field keeps the default true and loads a living crab.
			if (isAlive)
			{
				_isAlive = isAlive.GetValue<bool>();
			}
			if (!_isAlive)
			{
				// This repeats Kill's flag changes but does not unparent the object or raise
				// OnKilled, so loading a corpse fires no kill event.
				_crab.Kill();
				NonKinematic = true;
				CanDrag = true;
				CanPickUp = true;
				IsDamageable = false;
			}
			JObject skinnable = data.GetField("Skinnable");
			if (skinnable != null)
			{
				this.LoadSkinnable(skinnable);
			}
		}
	}
}
