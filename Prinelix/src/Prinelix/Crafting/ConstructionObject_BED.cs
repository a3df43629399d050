/*
 * Lets the player sleep or save the game from a placed bed. Interact opens a three-button dialogue
 * after ShowDialogue takes over input and the cursor, and every path that closes it calls
 * HideDialogue to restore them. Sleep runs as a coroutine that fades the screen and audio out,
 * advances the game clock in two steps, records the sleep time and fades back in. The last sleep
 * time is static, so it is shared by every bed and tied to the game clock it was set under. Save
 * and Load carry that time along with the drag and pick-up flags.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using Rewired;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_BED : ConstructionObject
    {
        /// <summary>
        /// Hours a full sleep advances the clock.
        /// </summary>
        private const float SLEEP_TIME             = 9;
        /// <summary>
        /// Hours that must pass after a sleep before another is allowed; the check needs the gap to
        /// exceed this value.
        /// </summary>
        private const float MINIMUM_HOURS_BETWEEN_SLEEP = 4;
        /// <summary>
        /// Static, so one sleep from any bed starts the cooldown for all beds.
        /// </summary>
        private static DateTime _LastTimeSlept;
        /// <summary>
        /// The game clock _LastTimeSlept belongs to; each new game makes a new clock.
        /// </summary>
        private static GameTime _LastTimeSleptClock;

        /// <summary>
        /// Falls back to a null object when no world instance exists, so Decline can call InBounds
        /// without a null check.
        /// </summary>
        private ICheckBounds _boundsChecker;
        /// <summary>
        /// _cursorLockMode and _cursorVisible hold the cursor state from before the dialogue, which
        /// HideDialogue puts back.
        /// </summary>
        private CursorLockMode _cursorLockMode;
        private bool _cursorVisible;
        /// <summary>
        /// Blocks new dialogues and sleep prompts while the Sleep coroutine runs.
        /// </summary>
        private bool _isSleeping;

        public override string GetInteractionDescription(IBase obj)
        {
            if (_isSleeping)
            {
                return string.Empty;
            }

            // Beds below a height of -0.5 offer no prompt; Accept gives the same height check its
            // "underwater" message.
            return transform.position.y > -0.5f ? "SLEEP / SAVE" : string.Empty;
        }

        protected override void Start()
        {
            base.Start();
            ICheckBounds boundsChecker = Singleton<StrandedWorld>.Instance;
            _boundsChecker  = boundsChecker ?? NullObject<NullCheckBounds>.Instance;
            // The first bed of a game moves the last sleep back by the minimum gap, so sleep is
            // allowed at once after start; later beds keep it, and a loaded save replaces it.
            if (_LastTimeSleptClock != GameTime.Instance)
            {
                _LastTimeSleptClock = GameTime.Instance;
                _LastTimeSlept  = DateTimeTools.RemoveHours(GameTime.Now, MINIMUM_HOURS_BETWEEN_SLEEP);
            }
            // A pickable bed that is not being held shows LOD 1; Hold switches it to LOD 0 while
            // carried.
            if (CanPickUp && LodGroup != null)
            {
                LodGroup.ForceLOD(1);
            }
        }

        public override void Hold(bool holding)
        {
            base.Hold(holding);
            if (LodGroup != null)
            {
                LodGroup.ForceLOD(holding ? 0 : 1);
            }
        }

        public override bool Interact(IPlayer player)
        {
            if (_isSleeping)
            {
                return false;
            }
            
            ShowDialogue();
            // Accept, Decline and Cancel correspond to the SLEEP, SAVE and CANCEL buttons, in that
            // order.
            DialogueBoxViewAdapter dialogueBox = DialogueBox.Show("SLEEP", "Do you want to sleep or save?", "SLEEP", "SAVE", "CANCEL", DialogueIcon.None, DialogueType.Base);
            dialogueBox.Accept += () =>
            {
                if (transform.position.y > -0.5f)
                {
                    if (!_isSleeping)
                    {
                        // With _LastTimeSlept at 20:00, sleeping is refused until more than 4
                        // hours have passed, so after midnight.
                        if (GameTime.GetHoursSince(_LastTimeSlept) > MINIMUM_HOURS_BETWEEN_SLEEP)
                        {
                            HideDialogue();
                            Timing.RunCoroutine(Sleep());
                        }
                        else
                        {
                            HideDialogue();
                            Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                            Singleton<NotificationSystem>.Instance.NewNotification("You can't sleep again so soon.", 5);
                        }
                    }
                }
                else
                {
                    HideDialogue();
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("You can't sleep underwater.", 5);
                }
            };
            dialogueBox.Decline += () =>
            {
                // Saving is allowed only where the bounds checker reports the bed's position as in
                // bounds.
                if (_boundsChecker.InBounds(transform.position))
                {
                    SaveGame();
                }
                else
                {
                    HideDialogue();
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("You can't save here!", 5);
                }
            };
            dialogueBox.Cancel += HideDialogue;
            return true;
        }
        
        /// <summary>
        /// Must be paired with HideDialogue, which re-enables the maps disabled here and restores
        /// the cursor cached on the first two lines.
        /// </summary>
        private void ShowDialogue()
        {
            _cursorVisible   = Cursor.visible;
            _cursorLockMode  = Cursor.lockState;
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, (int) RewiredUtilities.ActionCategory.Everything);
            IPlayer localPlayer = PlayerRegistry.LocalPlayer;
            RewiredUtilities.SetAndCacheMapsEnabled(localPlayer.Input, true, (int) RewiredUtilities.ActionCategory.Menu);
            localPlayer.PlayerCamera.MouseLook.Freeze(true);
            Cursor.visible   = true;
            Cursor.lockState = CursorLockMode.Confined;
        }

        private void HideDialogue()
        {
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, (int) RewiredUtilities.ActionCategory.Everything);
            IPlayer localPlayer = PlayerRegistry.LocalPlayer;
            RewiredUtilities.SetAndCacheMapsEnabled(localPlayer.Input, false, (int) RewiredUtilities.ActionCategory.Menu);
            localPlayer.PlayerCamera.MouseLook.Freeze(false);
            Cursor.visible   = _cursorVisible;
            Cursor.lockState = _cursorLockMode;
        }

        private void SaveGame()
        {
            HideDialogue();
            
            // save my game
            SaveManager.Save(() =>
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("Game saved.", 2);
            });
        }
        
        /// <summary>
        /// Input and movement stay locked from the start of the fade-out until the very end, and
        /// the IsBusy increment is balanced by the decrement before yield break.
        /// </summary>
        private IEnumerator<float> Sleep()
        {
            _isSleeping = true;
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, (int) RewiredUtilities.ActionCategory.Everything);
            PlayerRegistry.LocalPlayer.Movement.IsBusy++;
            Singleton<Fader>.Instance.FadeOut(3, null, FadeType.Black);
            for (float i = 0; i < 3.0f; i += Time.deltaTime)
            {
                // Volume drops by a third per second over roughly three seconds; it is then set to
                // exactly 0 to remove frame-rate rounding.
                AudioListener.volume -= 1f / 3f * Time.deltaTime;
                yield return 0;
            }
            AudioListener.volume = 0f;
            
            // calculate any extra time
            float hoursUntilMorning = 24f - GameTime.Instance.MilitaryTime;
            float extraTime = Mathf.Clamp(SLEEP_TIME - hoursUntilMorning, 0, SLEEP_TIME);
            // Shelter is set before each clock advance so that sunburn processing during the
            // skipped hours sees it.
            CheckShelter();
            
            GameTime.Instance.MilitaryTime += Mathf.Min(hoursUntilMorning, SLEEP_TIME);
            yield return Timing.WaitForSeconds(0.5f);
            
            // set the clock ahead by extra hours spent sleeping
            CheckShelter();
            GameTime.Instance.MilitaryTime += extraTime;
            yield return Timing.WaitForSeconds(1.5f);

            // reset the timer for sleep
            _LastTimeSlept = GameTime.Now;
            
            Singleton<Fader>.Instance.FadeIn(3, null, FadeType.Black);
            for (float i = 0; i < 3.0f; i += Time.deltaTime)
            {
                AudioListener.volume += 1f / 3f * Time.deltaTime;
                yield return 0;
            }

            AudioListener.volume = 1f;
            _isSleeping = false;
            PlayerRegistry.LocalPlayer.Movement.IsBusy--;
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, (int) RewiredUtilities.ActionCategory.Everything);
            yield break;
        }

        /// <summary>
        /// Only a bed whose crafting type is the shelter bed protects against sunburn, and only
        /// when the player has that effect.
        /// </summary>
        private void CheckShelter()
        {
            var sunburn = PlayerRegistry.LocalPlayer.Statistics.GetPlayerEffect<Sunburn>();
            if (sunburn != null && this.CraftingType.InteractiveType == InteractiveType.CRAFTING_BED_SHELTER)
            {
                sunburn.Shelter = true;
            }
        }

        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("LastTimeSlept", JSerializer.Serialize(_LastTimeSlept));
            data.AddField("canDrag", JSerializer.Serialize(CanDrag));
            data.AddField("canPickup", JSerializer.Serialize(CanPickUp));
            return data;
        }
        
        public override void Load(JObject data)
        {
            base.Load(data);
            var lastTimeSleptData = data.GetField("LastTimeSlept");
            _LastTimeSlept              = JSerializer.Deserialize<DateTime>(lastTimeSleptData);
            // Recording the current clock means Start's first-bed check keeps this loaded time
            // instead of replacing it.
            _LastTimeSleptClock         = GameTime.Instance;
            var canDrag = data.GetField("canDrag");
            // canDrag and canPickup are applied only when present, otherwise the current values
            // stay.
            if (canDrag != null)
            {
                this.CanDrag = canDrag.GetValue<bool>();
            }
            var canPickup = data.GetField("canPickup");
            if (canPickup != null)
            {
                this.CanPickUp = canPickup.GetValue<bool>();
            }
        }
    }
}
