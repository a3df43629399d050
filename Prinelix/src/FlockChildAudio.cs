using MEC;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loops random clips from _clips until Stop is called; the AudioSource is required so _audioSource
/// can be filled from this object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class FlockChildAudio : MonoBehaviour
{
	[Prinelix.PREFAB_PROCESSOR_GetComponent]
	[SerializeField]
	private AudioSource _audioSource;

	[SerializeField]
	private AudioClip[] _clips;

	private CoroutineHandle _playSequence;

	public void Play()
	{
		// Starts only when its sequence isn't running, so repeated calls, also between two clips,
		// don't stack extra sequences.
		if (!Timing.IsRunning(_playSequence))
		{
			_playSequence = Timing.RunCoroutine(Play_Sequence());
		}
	}

	private IEnumerator<float> Play_Sequence()
	{
		while (true)
		{
			// The integer Random.Range excludes its upper bound, so any index of _clips can be
			// picked.
			_audioSource.clip = _clips[Random.Range(0, _clips.Length)];

			_audioSource.Play();

			// Waits for the clip length plus 0.5 to 2 s, e.g. a 3 s clip gives a 3.5 to 5 s gap.
			yield return Timing.WaitForSeconds(_audioSource.clip.length + Random.Range(0.5f, 2f));
		}
	}

	public void Stop()
	{
		Timing.KillCoroutines(_playSequence);
		_audioSource.Stop();
	}
}
