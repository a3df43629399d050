using UnityEngine;

namespace Prinelix
{
    // The sound of a whole flock: its source loops the flock's clip while the object is enabled.
    [RequireComponent(typeof(AudioSource))]
    public class FlockAudio : MonoBehaviour
    {
        [SerializeField, PREFAB_PROCESSOR_GetComponent] private AudioSource _audioSource;

        private void OnEnable()
        {
            if (!_audioSource)
                _audioSource = GetComponent<AudioSource>();

            _audioSource.loop = true;
            if (_audioSource.clip && !_audioSource.isPlaying)
                _audioSource.Play();
        }

        private void OnDisable()
        {
            if (_audioSource)
                _audioSource.Stop();
        }
    }
}
