/*
 * Interactive object that can be skinned with a knife. Its skinning settings come from serialized
 * fields. Its skinning state is saved and loaded through the ISkinnableMixins helpers and nested
 * under a Skinnable key inside the base object's data.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine.Events;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Interactive_SKINNABLE : InteractiveObject, ISkinnable {
        [HeaderAttribute("SKINNING"), SerializeField]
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

        public override string GetInteractionDescription(IBase obj) {
            // A null or destroyed held object gives no prompt.
            if (obj.IsNullOrDestroyed()) {
                return string.Empty;
            }

            var interactive = obj as InteractiveObject;
            // Only a held object whose crafting type is TOOLS_KNIFE gets the SKIN prompt. Every
            // other object returns an empty string.
            if (interactive.CraftingType.InteractiveType == InteractiveType.TOOLS_KNIFE) {
                return "SKIN";
            }

            return string.Empty;
        }

        public SkinningRewardType MeatType {
            get { return _meatType; }
        }
        public SkillType SkillRequired {
            get { return _skillRequired; }
        }
        public bool CanSkin {
            get { return _canSkin; }
            set { _canSkin = value; }
        }
        /// <summary>
        /// Skinned and FailedAttempts have no serialized backing, so their values persist only
        /// through SaveSkinnable and LoadSkinnable.
        /// </summary>
        public int Skinned {
            get; set;
        }
        public int Quantity {
            get { return _quantity; }
        }
        public int LeatherQuantity {
            get { return _leatherQuantity; }
            set { _leatherQuantity = value; }
        }
        public int FailedAttempts {
            get; set;
        }
        /// <summary>
        /// IsAlive is not written by SaveSkinnable.
        /// </summary>
        public bool IsAlive {
            get; set;
        }

        public UnityEvent OnSkinned {
            get { return _onSkinned; }
        }

        public override JObject Save() {
            var data = base.Save();

            var skinnableData = this.SaveSkinnable();
            data.AddField("Skinnable", skinnableData);

            return data;
        }

        public override void Load(JObject data) {
            base.Load(data);

            var skinnableData = data.GetField("Skinnable");
            // Data saved without a Skinnable block keeps the inspector values.
            if (skinnableData != null) {
                this.LoadSkinnable(skinnableData);
            }
        }
    }
}
