/*
 * Makes a Light flicker between two intensities by sampling Perlin noise along time.
 */
using UnityEngine;

public class FireFlicker : MonoBehaviour
{
	[SerializeField]
	private float _minIntensity;
	
	[SerializeField]
	private float _maxIntensity;
	
	private float _random;
	private Light _light;
	
	void Start()
	{
		_light = GetComponent<Light>();
		// A random row in the noise keeps several flames from flickering in step.
		_random = Random.Range (0f,2147483647f);
	}
	
	void Update()
	{
		float perlin = Mathf.PerlinNoise(_random, Time.time * 5f);
		_light.intensity = Mathf.Lerp(_minIntensity, _maxIntensity, perlin);
	}
}
