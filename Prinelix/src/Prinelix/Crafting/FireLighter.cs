/*
 * Lets the player light an unlit campfire by pressing the primary action over and over while
 * holding kindling. When the raycaster enters an object, the interaction-actions handler stores
 * the campfire under the ray. It offers the serialized _action only when that fire is not burning
 * and the held item is kindling. DoFireLighting starts a coroutine that takes over input, camera
 * and hands, counts presses, and restores them on success or cancel. The coroutine reads the _fire
 * that the handler stored, so the handler must have run before lighting starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities.UGUI;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;

namespace Prinelix.Crafting
{
    public class FireLighter : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        IPlayer INeedPlayerComponent.Player { get => _player; }

        [SerializeField]
        private AudioClip _rubbingAudioClip;
        [SerializeField]
        private AudioClip _failedAudioClip;
        [SerializeField]
        private SceneGameAction _action;
        private IPlayer _player;
        private IGameInputController _controller;

        /// <summary>
        /// Campfire found under the ray by the last interaction-actions pass; the coroutine ignites
        /// it and clears it on exit.
        /// </summary>
        private Construction_CAMPFIRE _fire;
        /// <summary>
        /// Number of presses in a row, each within one second of the previous one, needed to
        /// ignite.
        /// </summary>
        private const int ATTEMPTS_REQUIRED = 6;

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Interacter.GetInteractionActions += Interacter_GetInteractionActions;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void OnDestroy()
        {
            _controller.Interacter.GetInteractionActions -= Interacter_GetInteractionActions;
        }

        private void Interacter_GetInteractionActions(IBase obj)
        {
            // Looks up a campfire on whatever the raycaster points at; the check below filters out
            // the case where there is none.
            _fire = _controller.Raycaster.CurrentObject.gameObject.GetComponent<Construction_CAMPFIRE>();
            if (!BravaNia.IsNullOrDestroyed(_fire) && !_fire.IsBurning)
            {
                if (_player.Holder.CurrentObject?.CraftingType.InteractiveType == InteractiveType.TOOLS_KINDLING)
                {
                    _controller.Interacter.InteractionActions.Add(_action);
                }
            }
        }

        /// <summary>
        /// Empty because the coroutine reads its buttons itself.
        /// </summary>
        public void CheckInput()
        {

        }

        public void DoFireLighting(IBase obj)
        {
            Timing.RunCoroutine(FireLighting_Sequence());
        }

        private IEnumerator<float> FireLighting_Sequence()
        {
            // Marks this as the controller's current handler for the whole sequence; the cleanup
            // clears it.
            _controller.CurrentHandler = this;

            // Turns every map off, then turns only the kindling map back on; the cleanup reverses
            // these two calls in the opposite order.
            _player.Input.SetAndCacheMapsEnabled(false);

            int kindlingActionMapId = 13;

            _player.Input.SetAndCacheMapsEnabled(true, kindlingActionMapId);

            _player.PlayerCamera.Freeze(true);
            _player.PlayerUI.Refresh(RefreshUIMode.Clear);

            _player.Character.HideCurrentItem();

            Cursor.visible = false;

            float timer = 0f;
            int successCount = 0;

            GameObject kindling = _player.Holder.Proxies.GetProxy(AttributeType.None, InteractiveType.TOOLS_KINDLING);
            kindling.SetActive(true);

            _player.Character.PlayIdleAnimation("FIRE_IDLE");

            EventManager.RaiseEvent(new NewNotificationEvent(new Notification($"Press {_player.Input.GetActionElementName(ActionType.CTRL_ActionPrimary).FormatColor("FFE400")} repeatedly to start a fire.", 12f, true)));

            bool end = false;
            while (!end)
            {
                timer += Time.deltaTime;

                if (_player.Input.GetButtonDown(ActionType.CTRL_ActionPrimary))
                {
                    UnityEngine.Random.seed = DateTime.Now.Millisecond;
                    // More than one second since the last press restarts the count. Example: five
                    // quick presses, a two-second pause, then one more press leaves the count at
                    // 1, not 6.
                    if (timer > 1f)
                    {
                        successCount = 0;
                    }
                    ++successCount;
                    timer = 0f;

                    Animation flipAnimation = kindling.GetComponent<Animation>();

                    flipAnimation["Kindle_Light"].speed = 2f;
                    flipAnimation.Play();

                    EventManager.RaiseEvent(new PlayAudioEvent(_rubbingAudioClip));
                    // The loop is suspended until the character animation finishes, so presses
                    // made during it are not read.
                    yield return _player.Character.PlayAnimationAsync("FIRE_PRIMARY");

                    // Ignites on the sixth press of a streak and ends the loop after this frame.
                    if (successCount >= ATTEMPTS_REQUIRED)
                    {
                        _fire.Ignite();
                        end = true;
                    }

                    yield return 0f;
                }

                // Quit or Jump ends the loop without igniting; both endings run the same cleanup
                // below.
                if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Quit) || _player.Input.GetButtonDown((int)RewiredManager.Actions.Jump))
                {
                    end = true;
                }

                yield return 0f;
            }

            // Hides the kindling proxy and forgets the fire, so a later attempt must go through
            // the interaction handler again.
            kindling.SetActive(false);

            _fire = null;

            _player.Input.SetAndCacheMapsEnabled(true);

            _player.Input.SetAndCacheMapsEnabled(false, kindlingActionMapId);

            _player.PlayerCamera.Freeze(false);
            _player.Character.ShowCurrentItem();

            _controller.CurrentHandler = null;

            // Reset raises LeaveObject and clears the current object, so the next cast re-enters
            // the fire and rebuilds its actions; a fire that is now burning no longer gets the
            // lighting action.
            _controller.Raycaster.Reset();
            yield break;
        }
    }
}
