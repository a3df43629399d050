/*
 * Holds a single piece of food over the campfire from the same structure and re-raises that fire's
 * start, stop and burn events as its own cooking events. Attach places the food at a fixed
 * transform, registers its Cooking with the fire and disables interaction. Detach, triggered by
 * the food's Detached event, undoes each of those steps. Destruction is blocked while food is
 * attached or while any connector reports itself invalid. Save and Load store the fire and the
 * food by reference ID and resolve them in deferred loading steps.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using MEC;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_SPIT : Constructing, IInteractable
    {
        [Header("INTERACTING")]
        [SerializeField]
        private bool _canInteract;

        [SerializeField]
        private Transform _attachedPosition;

        /// <summary>
        /// Follows the fire's state, not whether food is attached: it is true while the fire burns
        /// even when the spit is empty.
        /// </summary>
        private bool _isCooking;
        private Construction_CAMPFIRE _fire;
        /// <summary>
        /// Declared but never read or written in this class.
        /// </summary>
        private string _originalDisplayName;

        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        /// <summary>
        /// With food attached the prompt is "DETACH" whatever is held; with the spit empty, only
        /// held food gets "ATTACH".
        /// </summary>
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            if (obj.IsNullOrDestroyed())
            {
                return string.Empty;
            }

            bool isFood = obj is InteractiveObject_FOOD;
            if (isFood)
            {
                return Food != null ? "DETACH" : "ATTACH";
            }

            return Food != null ? "DETACH" : string.Empty;
        }

        public InteractiveObject_FOOD Food { get; set; }
        public bool IsCooking => _isCooking;

        public event FoodEventHandler Attached;

        protected virtual void OnAttached(InteractiveObject_FOOD food)
        {
            Attached?.Invoke(food);
        }

        public event EmptyEventHandler Detached;

        protected virtual void OnDetached()
        {
            Detached?.Invoke();
        }

        public event FoodEventHandler StartedCooking;

        protected virtual void OnStartedCooking(InteractiveObject_FOOD food)
        {
            StartedCooking?.Invoke(food);
        }

        public event EmptyEventHandler StoppedCooking;

        protected virtual void OnStoppedCooking()
        {
            StoppedCooking?.Invoke();
        }

        public event FloatEventHandler Burned;

        protected virtual void OnBurnt(float hours)
        {
            Burned?.Invoke(hours);
        }

        public override void Place()
        {
            base.Place();
            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }

        /// <summary>
        /// Starting cooking immediately covers a fire that is already lit, which will not raise
        /// FireStarted again.
        /// </summary>
        private void Initialize(Construction_CAMPFIRE fire)
        {
            _fire = fire;
            _fire.FireStarted += Fire_FireStarted;
            _fire.FireStopped += Fire_FireStopped;
            _fire.FireBurned  += Fire_FireBurned;
            if (_fire.IsBurning)
            {
                Fire_FireStarted();
            }
        }

        /// <summary>
        /// Besides leaving the fire's events, subscribers to this spit's own events are dropped so
        /// they are no longer referenced from here.
        /// </summary>
        private void OnDestroy()
        {
            if (_fire)
            {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned  -= Fire_FireBurned;
            }
            Attached       = null;
            Detached       = null;
            StartedCooking = null;
            StoppedCooking = null;
            Burned         = null;
        }

        /// <summary>
        /// Food can be null here when the fire starts with the spit empty; listeners receive that
        /// null.
        /// </summary>
        private void Fire_FireStarted()
        {
            _isCooking = true;
            OnStartedCooking(Food);
        }

        private void Fire_FireStopped()
        {
            _isCooking = false;
            OnStoppedCooking();
        }

        private void Fire_FireBurned(float hours)
        {
            OnBurnt(hours);
        }

        public bool Interact(IPlayer player)
        {
            return false;
        }

        /// <summary>
        /// Only one food fits, so any interaction is refused while Food is set.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            if (Food != null)
            {
                return false;
            }

            InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
            if (food != null)
            {
                player.Holder.DropCurrent();
                Attach(food);
                return true;
            }

            return false;
        }

        private void Attach(InteractiveObject_FOOD food)
        {
            Food = food;
            // The food's anchor offset is removed so its anchor point, not its origin, sits on
            // _attachedPosition.
            Food.transform.position = _attachedPosition.position - Food.AttachingAnchor.GetPosition();
            Food.transform.rotation = _attachedPosition.rotation * Food.AttachingAnchor.GetRotation();
            Food.Attach(new StaticAttachingAnchor(_attachedPosition));
            Food.Detached += Food_Detached;
            // Food without a Cooking part is still held, but the fire does not cook it.
            if (Food.Cooking)
            {
                _fire.AddCookable(Food.Cooking);
            }
            CanInteract = false;
            OnAttached(Food);
        }

        /// <summary>
        /// Calling this with nothing attached has no effect, so repeated Detached notifications are
        /// harmless.
        /// </summary>
        private void Detach()
        {
            if (Food != null)
            {
                if (Food.Cooking)
                {
                    _fire.RemoveCookable(Food.Cooking);
                }
                Food.Detached -= Food_Detached;
                Food            =  null;
                CanInteract     =  true;
                OnDetached();
            }
        }

        private void Food_Detached(IAttachable sender)
        {
            Detach();
        }

        public override void Damage(float damage)
        {
            // Attached food blocks damage first; only an empty spit goes on to the connector
            // check.
            if (Food)
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this with something attached.", 2f);
            }
            else
            {
                // check dependencies
                for (int i = 0; i < MyConnectors.Length; i++)
                {
                    if (!MyConnectors[i].IsValid)
                    {
                        Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                        Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2f);
                        return;
                    }
                }

                base.Damage(damage);
            }
        }

        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("Fire", _fire.ReferenceId);
            // The Food field is written only while something is attached, and Load uses its
            // presence to decide whether to reattach.
            if (Food != null)
            {
                data.AddField("Food", Food.ReferenceId);
            }
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            string fireReference = data.GetField("Fire").GetValue<string>();
            // Queued before the food step because Attach passes the food's Cooking to _fire.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                _fire = SavingUtilities.FindObjectByReferenceIdOfType<Construction_CAMPFIRE>(fireReference);
                if (_fire != null)
                {
                    Initialize(_fire);
                }
                else
                {
                    Debug.LogError("Constructing_SPIT::Load:: Error finding fire.");
                }
            });
            
            JObject foodReferenceData = data.GetField("Food");
            if (foodReferenceData)
            {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    string referenceId = foodReferenceData.GetValue<string>();
                    // Food is assigned before Attach, which assigns it again and then wires up the
                    // handlers and the fire.
                    Food               = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(referenceId);
                    if (Food != null)
                    {
                        Attach(Food);
                    }
                    else
                    {
                        Debug.LogError("Constructing_SPIT::Load:: Error finding food.");
                    }
                });
            }
        }
    }
}
