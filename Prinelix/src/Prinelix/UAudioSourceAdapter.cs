/*
 * Forwards play and stop to the AudioSource required on the same GameObject, looking it up once
 * and caching it.
 */
using UnityEngine;

namespace Prinelix
{
	[RequireComponent(typeof(AudioSource))]
	public class UAudioSourceAdapter : MonoBehaviour, IAudioSourceAdapter
	{
		protected AudioSource AudioSource
		{
			get
			{
				if (_audioSource == null)
				{
					_audioSource = GetComponent<AudioSource>();
				}
				return _audioSource;
			}
		}

		private AudioSource _audioSource;

		public void Play()
		{
			AudioSource.Play();
		}

		public void Stop()
		{
			AudioSource.Stop();
		}
	}
}
