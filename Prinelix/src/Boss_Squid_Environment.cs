/*
 * Animates scene dressing around the boss. Each frame the chain is moved to the buoy's height and
 * a bell rings at random intervals. The buoy light is on only at night, refreshed at start and on
 * each SunsetEvent while subscribed.
 */
using Prinelix;
using UnityEngine;

public class Boss_Squid_Environment : MonoBehaviour
{
	[SerializeField] private Transform _buoy;
	[SerializeField] private Transform _buoyChain;
	[SerializeField] private Light _buoyLight;
	[SerializeField] private AudioSource _buoyBellAudio;
	private float _buoyBellTime = 0;
	private float _buoyBellTimer = 0;

	void Start()
	{
		TriggerLight();
		if (Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent += TriggerLight;
		}
	}

	void OnDestroy()
	{
		if (Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent -= TriggerLight;
		}
	}

	void Update ()
	{
		_buoyChain.position = new Vector3(_buoyChain.position.x, _buoy.position.y, _buoyChain.position.z);

		_buoyBellTime += Time.deltaTime;
		if (_buoyBellTime > _buoyBellTimer)
		{
			_buoyBellTime = 0;
			// The integer overload of Range gives a whole 5 to 14 seconds; one ring in ten is
			// followed by another after 1 second.
			_buoyBellTimer = Random.Range(5, 15);
			_buoyBellAudio.pitch = Random.Range(0.95f, 1.05f);
			_buoyBellAudio.Play();
			if (Random.value < 0.1f)
			{
				//do it again!
				_buoyBellTimer = 1;
			}
		}
	}

	void TriggerLight()
	{
		_buoyLight.enabled = !Singleton<Atmosphere>.Instance.DayTime;
	}
}
