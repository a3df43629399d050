/*
 * A bird that can be interacted with, has two life stages, and is driven by an attached FlockChild
 * while alive. The first Destroy call only kills it: its flight is stopped and it becomes a
 * physics object that can be dragged and picked up, parented under the world's save container. A
 * second Destroy removes it. Save adds the alive flag and the skinning state, and Load brings a
 * dead bird back to the same post-kill setup.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
	public class Interactive_BIRD : InteractiveObject, ISkinnable, IDisintegratable, IBase, INeedSkills
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField] private FlockChild _flockChild;

		[PREFAB_PROCESSOR_GetComponentInChildren]
		[SerializeField] private Animation _animation;

		[Header("SKINNING")]
		[SerializeField] private SkinningRewardType _meatType;
		[SerializeField] private SkillType _skillRequired;
		[SerializeField] private bool _canSkin = false;
		[SerializeField] private int _quantity;
		[SerializeField] private int _leatherQuantity;

		[SerializeField] private UnityEvent _onSkinned;

		private bool _isAlive = true;

		public SkinningRewardType MeatType => _meatType;
		public SkillType SkillRequired => _skillRequired;
		/// <summary>
		/// Skinning is allowed only once the bird is dead, and the setter ignores any value given.
		/// </summary>
		public bool CanSkin { get => !_isAlive; set { } }
		public int Quantity => _quantity;
		public int LeatherQuantity { get => _leatherQuantity; set => _leatherQuantity = value; }
		public int Skinned { get; set; }
		public int FailedAttempts { get; set; }
		public bool IsAlive => _isAlive;
		public UnityEvent OnSkinned => _onSkinned;

		public override void Damage(float damage)
		{
			// Damage is ignored once the FlockChild component is gone, as after a saved dead bird
			// is loaded.
			if(_flockChild)
			{
				base.Damage(damage);
			}
		}

		public override void Destroy()
		{
			if(IsAlive)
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
			
			_flockChild?.Kill();

			NonKinematic = true;
			CanDrag = true;
			CanPickUp = true;
			IsDamageable = false;

			// Detaching first and then parenting to the save container keeps the corpse in the
			// world after the flock is gone.
			transform.parent = null;
			TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
			Parent();
		}

		public override JObject Save()
		{
			var data = base.Save();
			data.AddField("IsAlive", _isAlive);
			var skinnable = ISkinnableMixins.SaveSkinnable(this);
			data.AddField("Skinnable", skinnable);
			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			var isAlive = data.GetField("IsAlive");
			// Keeps the default alive value when the save has no "IsAlive" field.
			if(isAlive)
			{
				_isAlive = isAlive.GetValue<bool>();
			}

			if(!_isAlive)
			{
				// A dead bird loses its FlockChild component, so Damage ignores it from then on.
				BravaNia.Destroy(_flockChild);

				NonKinematic = true;
				CanDrag = true;
				CanPickUp = true;
				IsDamageable = false;
			}

			var skinnable = data.GetField("Skinnable");
			if(skinnable != null)
			{
				ISkinnableMixins.LoadSkinnable(this, skinnable);
			}
		}
	}
}
