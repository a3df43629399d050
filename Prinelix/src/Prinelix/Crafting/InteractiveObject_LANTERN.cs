/*
 * A lantern that follows day and night and can also be toggled by hand. Start matches the light
 * and particles to the Atmosphere's daytime flag and subscribes to its sunset event, which resyncs
 * them. Interact and Use each flip the light. Every change ends in SetEmission, so the renderers'
 * glow matches the light. Attaching disables physics, and detaching raises Detached.
 */
using Prinelix.Serialization;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class InteractiveObject_LANTERN : InteractiveObject, IAttachable, IBase
    {
        [SerializeField] private Light _light;
        [SerializeField] private GameObject _particles;

        private MaterialPropertyBlock _propertyBlock;

        [Header("ATTACHING")]
        [SerializeField] private bool _canAttach;
        [SerializeField] private StaticAttachingAnchor _attachingAnchor;

        #region Initialisation

        /// <summary>
        /// The label reflects the light's current state, so it reads TURN ON while the light is
        /// off.
        /// </summary>
        public override string GetInteractionDescription(IBase obj)
        {
            return "TURN " + (_light.enabled ? "OFF" : "ON");
        }

        #endregion

        #region Attaching

        public bool CanAttach
        {
            get { return _canAttach; }
            set { _canAttach = value; }
        }

        public bool IsAttached { get; protected set; }

        public IAttachingAnchor AttachingAnchor
        {
            get { return _attachingAnchor; }
        }

        public event AttachableEventHandler<IAttachable> Detached;

        /// <summary>
        /// Subscribers are cleared after firing, so each listener hears at most one detachment and
        /// must subscribe again after a new Attach.
        /// </summary>
        protected virtual void OnDetached(IAttachable sender)
        {
            if (Detached != null)
            {
                Detached(sender);
            }
            Detached = null;
        }

        #endregion


        #region Update & Destroy

        protected override void Start()
        {
            base.Start();
            _light.enabled = !Singleton<Atmosphere>.Instance.DayTime;
            _particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
            SetEmission();
            // The parameterless TriggerLight overload resyncs to daytime rather than toggling.
            Singleton<Atmosphere>.Instance.SunsetEvent += TriggerLight;
        }

        private void OnDestroy()
        {
            // Unsubscribing is skipped when the Atmosphere singleton is already null or destroyed.
            if (Singleton<Atmosphere>.Instance)
            {
                Singleton<Atmosphere>.Instance.SunsetEvent -= TriggerLight;
            }
            Detached = null;
        }

        #endregion

        #region Storage

        public override bool Store()
        {
            Detach();

            return base.Store();
        }

        #endregion

        #region Attaching

        public void Attach(IAttachingAnchor anchor)
        {
            // The anchor argument is not stored. Attaching only sets the flag and turns physics
            // off, and a second Attach is ignored.
            if (!IsAttached)
            {
                IsAttached = true;

                DisablePhysics();
            }
        }

        public void Detach()
        {
            if (IsAttached)
            {
                IsAttached = false;
                OnDetached(this);
            }
        }

        #endregion

        #region Interacting

        public override bool Interact(IPlayer player)
        {
            TriggerLight(true);
            return base.Interact(player);
        }

        public override void Use(IPlayer player)
        {
            base.Use(player);
            TriggerLight(true);
        }

        private void TriggerLight()
        {
            TriggerLight(false);
        }

        private void TriggerLight(bool manual)
        {
            if (manual)
            {
                // A manual press flips the light whatever the time of day. Particles come on only
                // at night, and only if they were off. At night with both on, a press turns both
                // off.
                _light.enabled = !_light.enabled;
                _particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime && !_particles.activeSelf);
            }
            else
            {
                _light.enabled = !Singleton<Atmosphere>.Instance.DayTime;
                _particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
            }
            SetEmission();
        }

        private void SetEmission()
        {
            if (_propertyBlock == null)
            {
                _propertyBlock = new MaterialPropertyBlock();
            }

            // Calling GetPropertyBlock first keeps any other properties already on each renderer.
            // _Multiplier is 20 with the light on and 0 with it off.
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].GetPropertyBlock(_propertyBlock);
                _propertyBlock.SetFloat("_Multiplier", _light.enabled ? 20f : 0f);
                renderers[i].SetPropertyBlock(_propertyBlock);
            }
        }
        #endregion

        #region IBase
        GameObject IBase.gameObject { get { return base.gameObject; } }
        #endregion
    }
}
