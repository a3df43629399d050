/*
 * Hangs smokable food on a set of attachment slots and smokes it while the campfire from the same
 * structure burns. Placing or loading the smoker finds that fire and subscribes to its three
 * events. FireStarted starts a per-frame coroutine that calls Smoke on each occupied slot,
 * FireStopped kills it, and FireBurned passes elapsed hours to SmokeManual. Attach and Detach keep
 * the slots, the fire's cookable list, each food's Detached handler and CanInteract in step. Save
 * writes one food reference per slot by index, and Load reattaches them in deferred steps after
 * the fire is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_SMOKER : Constructing, IInteractable
    {
        [Header("INTERACTING")]
        [SerializeField]
        private bool _canInteract;

        /// <summary>
        /// Each slot holds at most one Smoking; a slot whose Smokable is null is free, and the list
        /// order defines the saved slot indices.
        /// </summary>
        [SerializeField]
        private List<SmokableAttachingPosition> _attachingPositions;

        /// <summary>
        /// Set by Place or by Load's deferred step; Attach, Detach and Save dereference it, so they
        /// need one of those to have run.
        /// </summary>
        private Construction_CAMPFIRE _fire;
        /// <summary>
        /// Handle of the running Smoke_Sequence, kept so Fire_FireStopped can kill that exact
        /// coroutine.
        /// </summary>
        private CoroutineHandle _smokingSequence;

        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        /// <summary>
        /// Offers "ATTACH" only for a live object that implements ISmokable while at least one slot
        /// is free; any other case returns an empty string.
        /// </summary>
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            if (!obj.IsNullOrDestroyed()
                && obj is ISmokable
                && GetAvailableAttachingPosition() != null)
            {
                return "ATTACH";
            }

            return string.Empty;
        }

        /// <summary>
        /// The fire is looked up on the structure this smoker was placed on, after base placement
        /// has run.
        /// </summary>
        public override void Place()
        {
            base.Place();
            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }

        /// <summary>
        /// If the fire is already lit, smoking starts at once, because FireStarted will not be
        /// raised again for a fire that is burning.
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
        /// Unsubscribes from the fire, which can outlive this object; Unity's bool conversion makes
        /// the check false for a destroyed fire as well as for null.
        /// </summary>
        private void OnDestroy()
        {
            if (_fire)
            {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned  -= Fire_FireBurned;
            }
        }

        /// <summary>
        /// Damage is refused while any slot is occupied, so a smoker cannot be destroyed with food
        /// still hanging on it.
        /// </summary>
        public override void Damage(float damage)
        {
            bool hasAttachment = _attachingPositions.Count(ap => ap.Smokable != null) > 0;
            if (hasAttachment)
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this with something attached.", 2f);
            }
            else
            {
                base.Damage(damage);
            }
        }

        public bool Interact(IPlayer player)
        {
            return false;
        }

        /// <summary>
        /// Only food with a Smoking part is attached, into the first free slot; the player's held
        /// item is dropped first so the food leaves their hands before it is fixed to the slot.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            SmokableAttachingPosition position = GetAvailableAttachingPosition();
            if (position == null)
            {
                return false;
            }

            InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
            if (food != null && food.Smoking != null)
            {
                player.Holder.DropCurrent();
                Attach(food, position);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The food's own anchor offset is subtracted and its anchor rotation composed, so the
        /// anchor point, not the food's origin, lands on the slot transform.
        /// </summary>
        private void Attach(InteractiveObject_FOOD food, SmokableAttachingPosition attachedPosition)
        {
            attachedPosition.Smokable = food.Smoking;
            food.transform.position = attachedPosition.AttachingPosition.position - food.AttachingAnchor.GetPosition();
            food.transform.rotation = attachedPosition.AttachingPosition.rotation * food.AttachingAnchor.GetRotation();
            food.Attach(new StaticAttachingAnchor(attachedPosition.AttachingPosition));
            // Subscribing here lets the smoker free the slot when the food is detached by
            // something else, such as being picked up.
            food.Detached  += Food_Detached;
            
            Cooking cooking = food.Cooking;
            if (cooking != null)
            {
                _fire.AddCookable(cooking);
            }
            
            // Interaction stays enabled until every slot is filled, e.g. with 3 slots and 2
            // filled, 2 != 3 gives true, while 3 filled gives false.
            CanInteract = _attachingPositions.Count(ap => ap.Smokable != null) != _attachingPositions.Count;
        }

        private void Detach(IAttachable attachable)
        {
            InteractiveObject_FOOD food = attachable as InteractiveObject_FOOD;
            if (food == null)
            {
                return;
            }

            // The slot is found by matching the food's Smoking reference; food that is not on any
            // slot is ignored.
            SmokableAttachingPosition position = _attachingPositions.FirstOrDefault(ap => ap.Smokable == food.Smoking);
            if (position == null)
            {
                return;
            }

            Cooking cooking = position.Smokable.Food.Cooking;
            if (cooking != null)
            {
                _fire.RemoveCookable(cooking);
            }

            position.Smokable.Food.Detached -= Food_Detached;
            
            // Freeing one slot always leaves room, so interaction is re-enabled without
            // recounting.
            position.Smokable = null;
            CanInteract = true;
        }

        private void Food_Detached(IAttachable attachable)
        {
            Detach(attachable);
        }

        private void Fire_FireStarted()
        {
            _smokingSequence = Timing.RunCoroutine(Smoke_Sequence());
        }

        private void Fire_FireStopped()
        {
            Timing.KillCoroutines(_smokingSequence);
        }

        /// <summary>
        /// Each occupied slot receives the same number of burned hours from the fire.
        /// </summary>
        private void Fire_FireBurned(float hours)
        {
            for(int i = 0; i < _attachingPositions.Count; i++)
            {
                SmokableAttachingPosition attachedPosition = _attachingPositions[i];
                if (attachedPosition.Smokable == null)
                {
                    continue;
                }

                attachedPosition.Smokable.SmokeManual(hours);
            }
        }

        /// <summary>
        /// Runs every frame while the fire burns; a slot whose food was picked up is cleared here
        /// instead of being smoked.
        /// </summary>
        private IEnumerator<float> Smoke_Sequence()
        {
            while (true)
            {
                for (int i = 0; i < _attachingPositions.Count; i++)
                {
                    SmokableAttachingPosition attachedPosition = _attachingPositions[i];
                    if (attachedPosition.Smokable == null || attachedPosition.Smokable.Food.IsPickedUp)
                    {
                        attachedPosition.Smokable = null;
                        continue;
                    }

                    attachedPosition.Smokable.Smoke();
                }

                // Under MEC, yielding 0 waits a single frame before the next pass.
                yield return 0;
            }
        }

        private SmokableAttachingPosition GetAvailableAttachingPosition()
        {
            return _attachingPositions.FirstOrDefault(ap => ap.Smokable == null);
        }

        public override JObject Save()
        {
            JObject data   = base.Save();
            JObject smokables = new JObject();
            for (int i = 0; i < _attachingPositions.Count; i++)
            {
                SmokableAttachingPosition ap = _attachingPositions[i];
                
                // A free slot is written as an empty string so that field i always belongs to slot
                // i on load.
                smokables.AddField(string.Format("[{0}]Smokable", i), ap.Smokable != null ? ap.Smokable.Food.ReferenceId : string.Empty);
            }
            data.AddField("AttachingPositions", smokables);
            data.AddField("Fire",               _fire.ReferenceId);
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            string fireReferenceId = data.GetField("Fire").GetValue<string>();
            // The fire may not exist yet during loading, so its lookup and subscription are queued
            // as a deferred step.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                try
                {
                    _fire = SavingUtilities.FindObjectByReferenceIdOfType<Construction_CAMPFIRE>(fireReferenceId);
                    if (_fire != null)
                    {
                        Initialize(_fire);
                    }
                    else
                    {
                        Debug.LogError("Constructing_SMOKER::Load:: Error finding fire.");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"Constructing_SMOKER::Load:: Error loading fire:\n{e.Message}");
                }
            });
            
            JObject attachingPositionsData = data.GetField("AttachingPositions");
            if (attachingPositionsData != null && !attachingPositionsData.IsNull())
            {
                // This step calls Attach, which uses _fire, so it is queued after the fire step; a
                // failure here is logged and does not stop loading.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    try
                    {
                        for (int i = 0; i < attachingPositionsData.Children.Count; i++)
                        {
                            JObject smokableReferenceData = attachingPositionsData.Children[i];
                            if (smokableReferenceData == null)
                            {
                                Debug.LogError("Constructing_SMOKER::Load:: Error loading smokable. Attaching position data is null or empty.");
                                continue;
                            }

                            string referenceId = smokableReferenceData.GetValue<string>();
                            InteractiveObject_FOOD smokable = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(referenceId);
                            if (smokable == null)
                            {
                                Debug.LogError($"Constructing_SMOKER::Load:: Error finding smokable [{referenceId}]");
                                continue;
                            }

                            // Saved fields are read by position and mapped to slots by that same
                            // index, so the serialized list must match the slot list in length and
                            // order.
                            SmokableAttachingPosition attachedPosition = _attachingPositions[i];
                            Attach(smokable, attachedPosition);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Constructing_SMOKER::Load:: Error loading smokables:\n" + e);
                    }
                });
            }
        }
    }
}
