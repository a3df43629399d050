using System.Collections;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Places the view at CurrentCameraPosition each frame (the player's eyes, PlayerCameraPosition,
    /// which sink as the player crouches, or a seat in a cutscene), with any shake on top, and plays
    /// the view's bob clips. While IsBusy (turning to look at something) no clip starts.
    /// </summary>
    public class CameraMovement : MonoBehaviour, INeedPlayerComponent
    {
        // Below the top of the player's capsule.
        private const float EYES_OFFSET = 0.1f;
        private const float EYES_SPEED = 8f;

        [SerializeField]
        private Transform _playerCameraPosition;
        [SerializeField]
        private Animation _animation;

        private IPlayer _player;
        private float _shakeEnd;
        private float _shakeMagnitude;

        public Condition IsBusy;

        IPlayer INeedPlayerComponent.Player => _player;

        public Transform PlayerCameraPosition => _playerCameraPosition;
        public Transform CurrentCameraPosition { get; set; }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            CurrentCameraPosition = _playerCameraPosition;
        }

        private void LateUpdate()
        {
            // In water the eyes stay where they were: Movement tells a floater from a diver by
            // the view, so sinking it with the shorter swimming capsule would put a player who
            // wades in under the surface for good.
            if (_player != null && !_player.Movement.inWater)
            {
                CharacterController controller = _player.Movement.CharacterController;
                var eyes = new Vector3(0f, controller.center.y + controller.height * 0.5f - EYES_OFFSET, 0f);
                _playerCameraPosition.localPosition = Vector3.Lerp(_playerCameraPosition.localPosition, eyes, EYES_SPEED * Time.deltaTime);
            }
            if (CurrentCameraPosition != null)
            {
                transform.position = CurrentCameraPosition.position + (Time.time < _shakeEnd ? Random.insideUnitSphere * _shakeMagnitude : Vector3.zero);
            }
        }

        public void PlayAnimationClip(string clip, bool crossFade, float fadeLength)
        {
            if (IsBusy || _animation == null)
            {
                return;
            }
            if (crossFade)
            {
                _animation.CrossFade(clip, fadeLength);
            }
            else
            {
                _animation.Play(clip);
            }
        }

        public void ShakeCamera(float duration, float magnitude)
        {
            _shakeEnd = Time.time + duration;
            _shakeMagnitude = magnitude;
        }

        // Turns the view toward position at speed for duration seconds.
        public void LookAtPosition(Vector3 position, float speed, float duration)
        {
            StartCoroutine(LookAtPosition_Sequence(position, speed, duration));
        }

        private IEnumerator LookAtPosition_Sequence(Vector3 position, float speed, float duration)
        {
            IsBusy++;
            for (float timer = 0f; timer < duration; timer += Time.deltaTime)
            {
                Quaternion target = Quaternion.LookRotation(position - transform.position);
                transform.rotation = Quaternion.Slerp(transform.rotation, target, speed * Time.deltaTime);
                yield return null;
            }
            IsBusy--;
        }
    }
}
