/*
 * Adds a skinning action to the interaction menu and runs the skinning sequence. When the input
 * controller asks for interaction actions, the handler checks that the player holds a refined
 * knife and that the raycast target is skinnable, caches that target and offers the action.
 * DoSkinning checks that the next reward fits in the inventory, then starts a timed MEC coroutine
 * that locks input, plays the animation, blood and reward visuals, hands out rawhide or meat, and
 * restores control. Initialize must run before any action is offered, and SetPlayer must run
 * before the handler fires.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Utilities;
using System.Collections.Generic;

namespace Prinelix
{
    public class Skinner : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        [SerializeField]
        private GameObject _bloodPrefab;
        [SerializeField]
        private Transform _bloodParent;
        [SerializeField]
        private InteractiveObject _rawhidePrefab;
        [SerializeField]
        private InteractiveObject _smallMeatPrefab;
        [SerializeField]
        private InteractiveObject _mediumMeatPrefab;
        [SerializeField]
        private InteractiveObject _largeMeatPrefab;
        [SerializeField]
        private AudioClip _skinningAudioClip;
        [SerializeField]
        private AudioClip[] _successAudioClips;
        [SerializeField]
        private AudioClip[] _failureAudioClips;
        [SerializeField]
        private SceneGameAction _action;
        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player
        {
            get
            {
                return _player;
            }
        }

        private IGameInputController _controller;
        /// <summary>
        /// Target cached by the interaction handler and read by DoSkinning, the sequence and Skin;
        /// the sequence clears it when it finishes.
        /// </summary>
        private ISkinnable _skinnable;
        /// <summary>
        /// True while the sequence runs; it stops the handler from offering the action again.
        /// </summary>
        private bool _skinning;
        private bool _time;
        private float _timer;
        /// <summary>
        /// Time of the last success sound; Initialize sets it to the current time, so the first
        /// success sound can play only after 30 seconds.
        /// </summary>
        private float _successAudioTimer;

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Interacter.GetInteractionActions += Interacter_GetInteractionActions;
            _successAudioTimer = Time.time;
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
            if (_player.Holder.CurrentObject.IsNullOrDestroyed())
            {
                return;
            }
            if(_skinning)
            {
                return;
            }
            // Only a held item whose crafting type is a refined knife allows skinning.
            bool canSkin = _player.Holder.CurrentObject.CraftingType.Equals(AttributeType.Refined, InteractiveType.TOOLS_KNIFE);
            if(canSkin)
            {
                // The raycast target's BaseObject is cast to ISkinnable; any other object gives
                // null, and no action is offered.
                _skinnable = _controller.Raycaster.CurrentObject.gameObject.GetComponent<BaseObject>() as ISkinnable;
                if(!_skinnable.IsNullOrDestroyed() && _skinnable.CanSkin)
                {
                    _controller.Interacter.InteractionActions.Add(_action);
                }
            }
        }

        public void CheckInput()
        {

        }

        public void DoSkinning(IBase obj)
        {
            // Rawhide is given first while leather remains; after that, the target's meat type
            // decides which prefab must fit in storage.
            var rewardType = (IsRawhideAvailable()) ? SkinningRewardType.Rawhide : _skinnable.MeatType;
            if (!_player.Holder.Storage.CanPush(GetRewardPrefab(rewardType)))
            {
                // Replaces any notification on screen with the room warning, and no sequence
                // starts.
                NotificationSystem.Instance.KillCurrentNotification();
                NotificationSystem.Instance.NewNotification("Not enough room in inventory.", 2);
                return;
            }
            MEC.Timing.RunCoroutine(Skinning_Sequence());
        }

        private IEnumerator<float> Skinning_Sequence()
        {
            _skinning = true;
            _controller.CurrentHandler = this;
            // Turns off the player's input maps through the helper, which caches their state; the
            // same helper turns them back on at the end.
            RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, false);

            _player.PlayerCamera.Freeze(true);
            _player.PlayerUI.Refresh(UI.RefreshUIMode.Clear);
            _player.Character.HideCurrentItem();
            Cursor.visible = false;
            var proxy = _player.Holder.Proxies.GetProxy(AttributeType.Refined, InteractiveType.TOOLS_KNIFE);
            proxy.SetActive(true);

            EventManager.RaiseEvent(new PlayAudioEvent(_skinningAudioClip));
            _player.Character.AnimatorController.CrossFade("SKINNING_PRIMARY", 0.1f);
            // Blood appears 0.33 s in; together with the next wait of 2.67 s, the knife is shown
            // for 3 s in total.
            yield return MEC.Timing.WaitForSeconds(0.33f);
            var blood = Instantiate(_bloodPrefab);
            blood.transform.SetParent(_bloodParent, false);
            blood.transform.localPosition = Vector3.zero;

            yield return MEC.Timing.WaitForSeconds(2.67f);
            proxy.SetActive(false);
            // The reward visual is leather while rawhide remains and small smoked meat otherwise,
            // whatever the target's actual meat type.
            var type = IsRawhideAvailable() ? InteractiveType.WELL_MADE_LEATHER : InteractiveType.MEAT_SMOKED_SMALLYET;
            var rewardProxy = _player.Holder.Proxies.GetProxy(AttributeType.None, type);
            rewardProxy.SetActive(true);

            yield return MEC.Timing.WaitForSeconds(1.2f);
            rewardProxy.SetActive(false);
            // The sequence always reports success, so rewards are handed out here after 0.33 +
            // 2.67 + 1.2 = 4.2 s.
            Skin(_skinnable, true);

            blood = null;
            rewardProxy = null;
            _skinnable = null;

            RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, true);
            _player.PlayerCamera.Freeze(false);
            _player.Character.ShowCurrentItem();
            _controller.CurrentHandler = null;
            _controller.Raycaster.Reset();


            // Cleared last, so the handler offers no new skinning action until every restore step
            // has run.
            _skinning = false;
        }

        private void Skin(ISkinnable skinnable, bool succeeded)
        {
            if (succeeded)
            {
                // With LeatherQuantity 2 and Quantity 3, Skinned values 0 and 1 give leather and
                // values 2 to 4 give meat; after the fifth pass Skinned is 5, which reaches 2 + 3,
                // so Skin is called on the target.
                if (skinnable.Skinned < _skinnable.LeatherQuantity)
                {
                    CreateLeather(skinnable);
                }
                else
                {
                    CreateMeat(skinnable);
                }
                skinnable.Skinned++;
                if (skinnable.Skinned >= skinnable.Quantity + skinnable.LeatherQuantity)
                {
                    skinnable.Skin();
                }
            }
            else
            {
                // A failed attempt gives no reward; the third failed attempt ends the target
                // through CreateScraps and then Skin.
                _skinnable.FailedAttempts++;
                if(_skinnable.FailedAttempts >= 3)
                {
                    CreateScraps();
                    _skinnable.Skin();
                }
            }
            PlayAudio(succeeded);
        }

        private void PlayAudio(bool succeeded)
        {
            if(succeeded)
            {
                // Success sounds play at most once every 30 seconds, while failure sounds play on
                // every failure.
                if(Time.time - _successAudioTimer > 30)
                {
                    // Random.Range with integer bounds excludes the upper bound, so the index runs
                    // from 0 to Length - 1.
                    var clip = _successAudioClips[UnityEngine.Random.Range(0, _successAudioClips.Length)];
                    EventManager.RaiseEvent(new PlayAudioEvent(clip));
                    _successAudioTimer = Time.time;
                }
            }
            else
            {
                var clip = _failureAudioClips[UnityEngine.Random.Range(0, _failureAudioClips.Length)];
                EventManager.RaiseEvent(new PlayAudioEvent(clip));
            }
        }

        private void CreateScraps()
        {
        }

        private void CreateLeather(ISkinnable skinnable)
        {
            var rawhide = _rawhidePrefab;
            var rawhideProxy = Instantiate(rawhide);
            // Each call pushes exactly one new instance into the player's storage.
            _player.Holder.Storage.Push(rawhideProxy);
        }

        private void CreateMeat(ISkinnable skinnable)
        {
            var meat = GetRewardPrefab(skinnable.MeatType);
            var meatProxy = Instantiate(meat);
            _player.Holder.Storage.Push(meatProxy);
        }

        private bool IsRawhideAvailable()
        {
            // False when the target has no leather at all or when all of its leather has already
            // been taken.
            return _skinnable.LeatherQuantity > 0 && _skinnable.Skinned < _skinnable.LeatherQuantity;
        }

        private InteractiveObject GetRewardPrefab(SkinningRewardType rewardType)
        {
            switch (rewardType)
            {
                case SkinningRewardType.Small:
                    return _smallMeatPrefab;
                case SkinningRewardType.Medium:
                    return _mediumMeatPrefab;
                case SkinningRewardType.Large:
                    return _largeMeatPrefab;
                case SkinningRewardType.Rawhide:
                    return _rawhidePrefab;
                default:
                    // Any other reward type gives null.
                    return null;
            }
        }
    }
}
