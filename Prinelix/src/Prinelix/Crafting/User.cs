/*
 * Turns the player's primary and secondary action input into use of the held item. When CheckInput
 * sees a button and the item passes its validation and constraint checks, a coroutine becomes the
 * controller's current handler and sets _isBusy, which blocks CheckInput until the coroutine ends.
 * Primary use repeats an animation-timed use while the button is held. Secondary use charges a
 * chargeable item while zooming in, fires it on a primary press and reloads it. On release it
 * winds the charge and the field of view back down, keeping partial progress in _dechargePercent
 * across holds.
 */
using System.Collections;
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class User : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        /// <summary>
        /// Playback speed of the charge animation; charge and zoom durations are the clip length
        /// divided by it, so the default of 2 halves them.
        /// </summary>
        [SerializeField]
        private float _zoomSpeed = 2f;

        private IPlayer _player;
        private IGameInputController _controller;
        
        private IUseable _useable;
        /// <summary>
        /// _poll is set by SetEnabled and _isBusy covers the length of an action coroutine; either
        /// one makes CheckInput return at once.
        /// </summary>
        private bool _poll = true;
        private bool _isBusy;
        /// <summary>
        /// Fraction of the charge left to run on the next charge, where 1 means a full charge. A
        /// decharge cut short lowers it, and the end of every completed zoom-out sets it back to 1.
        /// </summary>
        private float _dechargePercent = 1f;

        #region INeedPlayerComponent Members

        /// <summary>
        /// Reachable only through the interface; it is null until SetPlayer runs.
        /// </summary>
        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Initialize and SetPlayer must both run before CheckInput, which reads the player's input
        /// and the controller's raycaster.
        /// </summary>
        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void SetEnabled(bool enabled)
        {
            // SetEnabled(true) resumes polling and SetEnabled(false) stops it.
            _poll = enabled;
        }

        #region IGameInputHandler Members

        public void CheckInput()
        {
            if (_isBusy || !_poll) return;

            // Primary
            if (_player.Input.GetButtonDown(ActionType.CTRL_ActionPrimary))
            {
                // The held item is kept in _useable so that PrimaryAction_Sequence can read
                // SingleUse from it and clear it when the hold ends.
                _useable = _player.Holder.CurrentObject as IUseable;
                if (!_useable.IsNullOrDestroyed() && _useable.CanUse && _useable.ValidatePrimary(_controller.Raycaster.CurrentObject))
                {
                    // The action is refused when the movement constraints share any flag with the
                    // item's: the extension HasFlag tests any bit, so None is never refused.
                    if (!ExtensionMethods.HasFlag(_player.Movement.UsingConstraints, _useable.UsingConstraints))
                    {
                        DoPrimaryAction(_useable);
                    }
                }
            }
            // Secondary
            else if (_player.Input.GetButtonDown(ActionType.CTRL_ActionSecondary) || _player.Input.GetButton(ActionType.CTRL_ActionSecondary))
            {
                // Secondary answers to a held button as well as a press, so holding it when a busy
                // action ends starts charging again without a new press.
                var chargeable = _player.Holder.CurrentObject as IChargeable;
                if (!chargeable.IsNullOrDestroyed() && chargeable.CanUseSecondary && chargeable.ValidateSecondary(_controller.Raycaster.CurrentObject))
                {
                    if (!ExtensionMethods.HasFlag(_player.Movement.UsingConstraints, chargeable.UsingConstraints))
                    {
                        DoSecondaryAction(chargeable);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Private

        private void DoPrimaryAction(IUseable useable)
        {
            // Any coroutine still running on this component, zoom routines included, is stopped
            // before the new sequence starts.
            StopAllCoroutines();
            StartCoroutine(PrimaryAction_Sequence(useable));
        }

        private void DoSecondaryAction(IChargeable chargeable)
        {
            StopAllCoroutines();
            StartCoroutine(SecondaryAction_Sequence(chargeable));
        }

        private IEnumerator PrimaryAction_Sequence(IUseable useable)
        {
            // CurrentHandler and _isBusy are held for the whole loop; the raycaster is reset only
            // after the loop exits.
            _controller.CurrentHandler = this;
            _isBusy = true;

            // Use with timer
            var stop = false;
            while (!stop && !useable.IsNullOrDestroyed())
            {
                // Each pass waits for one full use animation before deciding whether to repeat.
                // Releasing primary, a single-use item, or an empty or destroyed held object ends
                // the loop.
                yield return Use(useable, _controller.Raycaster.CurrentObject);

                if (!_player.Input.GetButton(ActionType.CTRL_ActionPrimary) || _useable.SingleUse || _player.Holder.CurrentObject.IsNullOrDestroyed())
                {
                    _useable = null;
                    stop = true;
                }
            }
            

            _isBusy = false;
            _controller.CurrentHandler = null;
            _controller.Raycaster.Reset();
        }

        private Coroutine Use(IUseable useable, IBase obj)
        {
            // The raycast object is used as the target only when the item can be used on objects
            // and a live object is hit; otherwise plain use runs.
            return StartCoroutine(useable.CanUseOnObjects && !obj.IsNullOrDestroyed() ? UseOnObject_Sequence(useable, obj) : Use_Sequence(useable));
        }

        private IEnumerator Use_Sequence(IUseable useable)
        {
            // The use itself runs inside the animation callback, so its timing follows the clip.
            yield return _player.Character.Animater.Play(useable.Primary, () => useable.Use(_player), 1f, 1f);
        }

        private IEnumerator UseOnObject_Sequence(IUseable useable, IBase obj)
        {
            yield return _player.Character.Animater.Play(useable.PrimaryOnObject, () => useable.UseOnObject(_player, obj), 1f, 1f);
        }

        private IEnumerator SecondaryAction_Sequence(IChargeable chargeable)
        {
            #region Variables

            // charged means a full charge is ready to fire; canReload means the item can fire
            // again after a shot; reloading means the last shot was followed by a reload.
            // interrupted marks a release during charging, and chargedPercent is how far the
            // charge got, 1 when full, which sizes the wind-down.
            _controller.CurrentHandler = this;
            _isBusy = true;
            var stop = false;
            var used = false;
            var zoom = true;
            var charged = false;
            var canReload = true;
            var reloading = false;
            var interrupted = false;
            var chargedPercent = 1f;

            #endregion

            EventManager.RaiseEvent(new PlayAudioEvent(chargeable.SecondaryChargeClip));
            // Use with timer
            while (_player.Input.GetButton(ActionType.CTRL_ActionSecondary) && !stop && !interrupted)
            {
                // Charging bow
                if (!charged)
                {
                    chargeable.PreSecondary();
                    // With no clip for the idle charge animation this step is skipped and charged
                    // stays false, so the shot branch below never runs.
                    var clip = _player.Character.Animater.GetAnimation(chargeable.SecondaryIdle);
                    if (clip != null)
                    {
                        var startPercentage = _dechargePercent;
                        // A charge resumes from the fraction that is left: a 2 s clip at
                        // _zoomSpeed 2 takes 1 s when _dechargePercent is 1, and 0.25 s after a
                        // decharge left it at 0.25.
                        var chargeDuration = clip.length * startPercentage / _zoomSpeed;
                        var animRoutine = _player.Character.Animater.Play(chargeable.SecondaryIdle, null, _zoomSpeed, startPercentage);
                        Coroutine zoomRoutine = null;
                        // zoom is cleared after the first charge, so recharging after a shot in
                        // the same hold gets no zoom-in.
                        if (zoom)
                        {
                            zoomRoutine = StartCoroutine(ZoomIn_Sequence(chargeDuration, startPercentage));
                            zoom = false;
                        }

                        var timer = 0f;

                        while (timer < chargeDuration && !interrupted)
                        {
                            timer += Time.deltaTime;

                            if (_player.Input.GetButtonUp(ActionType.CTRL_ActionSecondary))
                            {
                                interrupted = true;
                                // Progress is recorded on release: with _dechargePercent 1, a 2 s
                                // clip and _zoomSpeed 2, releasing at 0.4 s gives 0.4.
                                chargedPercent = 1f - _dechargePercent + timer / (clip.length / _zoomSpeed);
                            }

                            yield return null;
                        }

                        // A released charge stops its animation and zoom so that the wind-down
                        // starts from the point reached.
                        if (interrupted)
                        {
                            StopCoroutine(animRoutine);
                            if (zoomRoutine != null)
                            {
                                StopCoroutine(zoomRoutine);
                            }
                        }

                        charged = !interrupted;
                        zoomRoutine = null;
                    }
                }

                // AimAssist
                _player.PlayerCamera.MouseLook.DoAimAssist();

                // Release bow
                if (_player.Input.GetButton(ActionType.CTRL_ActionPrimary) && charged)
                {
                    // Fire arrow
                    _player.Character.NoNull(true);
                    // A shot needs both a full charge and primary held; the shot animation calls
                    // UseSecondary, and PostSecondary follows it.
                    EventManager.RaiseEvent(new PlayAudioEvent(chargeable.SecondaryUseClip));
                    yield return _player.Character.Animater.Play(chargeable.Secondary, chargeable.UseSecondary, 1f, 1f);
                    chargeable.PostSecondary();
                    used = true;
                    charged = false;
                    // A reload happens only if the same item is still held and validates with no
                    // target; otherwise canReload is false and the check below ends the loop.
                    canReload = _player.Holder.CurrentObject == chargeable && chargeable.ValidateSecondary(null);
                    if (canReload)
                    {
                        _player.Character.Animater.Play(chargeable.Idle, null, 1f, 1f);
                        yield return _player.Character.Animater.Play(chargeable.ReloadAnimation, chargeable.Reload, 1f, 1f);
                    }
                    reloading = canReload;
                    _player.Character.NoNull(false);
                }

                // Stop if not charging
                if (!_player.Input.GetButton(ActionType.CTRL_ActionSecondary) || !canReload)
                {
                    stop = true;
                }

                yield return null;
            }

            // PostSecondary runs here only when no shot was fired, so every path through the
            // sequence calls it at least once.
            if (!used) chargeable.PostSecondary();

            // If the item was switched away, only the camera zooms out. After a reload a plain
            // zoom-out runs, and any other case runs the decharge, which can be cut short, before
            // the idle animation plays.
            if (_player.Holder.CurrentObject != chargeable)
            {
                yield return ZoomOut(chargeable.SecondaryIdle, chargedPercent);
            }
            else
            {
                yield return reloading ? ZoomOut(chargeable.SecondaryIdle, chargedPercent) : StartCoroutine(Decharge(chargeable.SecondaryIdle, chargedPercent));
                _player.Character.Animater.Play(chargeable.Idle, null, 1f, 1f);
            }
            _player.PlayerCamera.MouseLook.ResetAimAssist();
            _isBusy = false;
            _controller.CurrentHandler = null;
        }

        /// <summary>
        /// Plays the charge animation backwards at -_zoomSpeed from percentage while zooming out
        /// over clip length × percentage / _zoomSpeed. Pressing secondary again stops both and
        /// stores 1 − percentage + elapsed fraction; for percentage 1 and 1 s per full charge, a
        /// press at 0.25 s stores 0.25.
        /// </summary>
        private IEnumerator Decharge(AnimationType type, float percentage)
        {
            var clip = _player.Character.Animater.GetAnimation(type);
            if (clip != null)
            {
                var chargeDuration = clip.length * percentage / _zoomSpeed;
                var zoomRoutine = StartCoroutine(ZoomOut_Sequence(chargeDuration, percentage));
                var animRoutine = _player.Character.Animater.Play(type, null, -_zoomSpeed, percentage);
                var interrupted = false;

                var timer = 0f;

                while (timer < chargeDuration && !interrupted)
                {
                    timer += Time.deltaTime;

                    if (_player.Input.GetButton(ActionType.CTRL_ActionSecondary))
                    {
                        interrupted = true;

                        _dechargePercent = 1f - percentage + timer / (clip.length / _zoomSpeed);
                    }

                    yield return null;
                }

                if (interrupted)
                {
                    // Stopping the zoom-out also skips its reset of _dechargePercent to 1, so the
                    // stored value carries into the next charge.
                    StopCoroutine(zoomRoutine);
                    StopCoroutine(animRoutine);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no clip; yielding null only waits one frame, so the caller
        /// goes on without a zoom-out or the reset of _dechargePercent.
        /// </summary>
        private Coroutine ZoomOut(AnimationType type, float percentage)
        {
            var clip = _player.Character.Animater.GetAnimation(type);
            if (clip != null)
            {
                return StartCoroutine(ZoomOut_Sequence(clip.length * percentage / _zoomSpeed, percentage));
            }
            return null;
        }

        /// <summary>
        /// Lowers the field of view toward 20 degrees below the default at a rate that covers
        /// percentage × 20 degrees over duration, clamped so it never passes the target. For
        /// example, 0.25 over 0.25 s gives 20 degrees per second.
        /// </summary>
        private IEnumerator ZoomIn_Sequence(float duration, float percentage)
        {
            var rate = 20f * percentage / duration;
            var targetFov = Cameras.DefaultFOV - 20f;
            
            var timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                var fov = Mathf.Max(targetFov, _player.PlayerCamera.Camera.fieldOfView - rate * Time.deltaTime);
                Cameras.Instance.SetFieldOfView(fov);
                yield return null;
            }
        }

        /// <summary>
        /// Mirrors the zoom-in, raising the field of view toward the default; only after the full
        /// duration does it reset _dechargePercent to 1 and the camera's field of view.
        /// </summary>
        private IEnumerator ZoomOut_Sequence(float duration, float percentage)
        {
            var rate = 20f * percentage / duration;
            var targetFov = Cameras.DefaultFOV;
            
            var timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                var fov = Mathf.Min(targetFov, _player.PlayerCamera.Camera.fieldOfView + rate * Time.deltaTime);
                Cameras.Instance.SetFieldOfView(fov);
                yield return null;
            }

            _dechargePercent = 1f;
            
            Cameras.Instance.ResetFieldOfView();
        }

        #endregion

        #endregion
    }
}
