/*
 * Light that is toggled on or off with a sound and, while on, follows a target transform: its
 * rotation eases toward the target's in Update and its position snaps 0.2 units above the target
 * in LateUpdate.
 */
using Prinelix.Events;
using UnityEngine;
using Rewired;

public class Torch : MonoBehaviour
{
    [SerializeField]
    private Light _light;
    private Transform _targetTransform;
    [SerializeField]
    private AudioClip _torchOnAudioClip;
    [SerializeField]
    private AudioClip _torchOffAudioClip;
    private const float SMOOTHING = 1.25f;
    private bool _on;

    public void Toggle(bool on, Transform trans)
    {
        _targetTransform = trans;
        // The clip is picked from the light's state before the change, so turning on a torch that
        // is already lit plays the off sound.
        EventManager.RaiseEvent(new PlayAudioEvent(_light.enabled ? _torchOffAudioClip : _torchOnAudioClip));
        _on = on;
        _light.enabled = _on;
    }

    void Update()
    {
        if (_on)
        {
            // The factor is deltaTime × 10 / 1.25, that is deltaTime × 8 per frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, _targetTransform.rotation, Time.deltaTime * 10f / SMOOTHING);
        }
    }
    private void LateUpdate()
    {
        if (_on)
        {
            // Runs in LateUpdate, so it uses the target's position after any Update-time movement
            // this frame.
            transform.position = _targetTransform.position + new Vector3(0, 0.2f, 0);
        }
    }

}
