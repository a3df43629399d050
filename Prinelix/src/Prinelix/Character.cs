using System;
using System.Collections;
using MEC;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The player's body: its model follows CurrentCharacterPosition (the player's own spot, a
    /// ladder's helper or a vehicle seat) and plays the body animations movement and sequences ask
    /// for. The left arm (with the watch) is raised while the watch button is held; ShowLeftArm is
    /// raised every frame it is up.
    /// </summary>
    public class Character : MonoBehaviour, INeedPlayerComponent
    {
        private const string CLIMB_STATE = "CLIMB";
        private const float STRIDE = 1.4f;

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Animater _animater;
        [SerializeField]
        private Transform _playerCharacterPosition;
        [SerializeField]
        private Transform _ladderHelperPosition;

        private IPlayer _player;
        private bool _leftArmUp;
        private float _stride;

        IPlayer INeedPlayerComponent.Player => _player;

        public Animator AnimatorController => _animator;
        public Animater Animater => _animater;
        public Transform PlayerCharacterPosition => _playerCharacterPosition;
        public Transform LadderHelperPosition => _ladderHelperPosition;
        public Transform CurrentCharacterPosition { get; set; }

        public event Action ShowLeftArm;
        public event Action HideLeftArm;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            CurrentCharacterPosition = _playerCharacterPosition;
        }

        private void Update()
        {
            if (_player == null)
            {
                return;
            }
            if (_player.Input.GetButton((int)RewiredManager.Actions.Watch) && !_player.Movement.IsBusy)
            {
                _leftArmUp = true;
                ShowLeftArm?.Invoke();
            }
            else if (_leftArmUp)
            {
                _leftArmUp = false;
                HideLeftArm?.Invoke();
            }
        }

        private void LateUpdate()
        {
            if (CurrentCharacterPosition != null)
            {
                transform.position = CurrentCharacterPosition.position;
                transform.rotation = CurrentCharacterPosition.rotation;
            }
        }

        // The walk and swim cycles put a foot down every STRIDE units moved (their animation events).
        public void Moving(float x, float y)
        {
            _animator.SetFloat("Horizontal", x);
            _animator.SetFloat("Vertical", y);
            Movement movement = _player.Movement;
            _stride = movement.grounded || movement.isFloating ? _stride + movement.GetVelocity().magnitude : 0f;
            if (_stride >= STRIDE)
            {
                _stride = 0f;
                Footstep.Instance.PlayFootstep(1f);
            }
        }

        public void Jump()
        {
            _animator.SetTrigger("Jump");
        }

        public void Fall_Land()
        {
            _animator.SetTrigger("Land");
        }

        // Keeps the arms out of their empty state while set (a shot and its reload).
        public void NoNull(bool value)
        {
            _animator.SetBool("NoNull", value);
        }

        public void PlayIdleAnimation(string name)
        {
            _animator.CrossFade(name, 0.1f);
        }

        public void PlayAnimation(string name)
        {
            _animator.Play(name);
        }

        // For an MEC coroutine to yield on: it waits until the animation is over.
        public float PlayAnimationAsync(string name)
        {
            PlayAnimation(name);
            return Timing.WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
        }

        // Movement starts it for a ledge or ladder-top climb and it finishes the climb.
        public IEnumerator ClimbAnimation()
        {
            PlayAnimation(CLIMB_STATE);
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
            _player.Movement.FinishLedgeClimb();
        }

        public void HideCurrentItem()
        {
            _player.Holder.HideCurrent();
        }

        public void ShowCurrentItem()
        {
            _player.Holder.ShowCurrent();
        }
    }
}
