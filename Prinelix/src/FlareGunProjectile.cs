/*
 * Runs a fired flare's lifetime. After one second it bursts if still above y 0, stops its smoke
 * and slows down. After 15 seconds, or once it drops below y 0, it stops the burst particles and
 * destroys itself five seconds later.
 */
using UnityEngine;
using System.Collections;

public class FlareGunProjectile : MonoBehaviour 
{
	[SerializeField]
	private GameObject _explosion;
	
	[SerializeField]
	private GameObject _smokeTrail;
	
	private bool destroying = false;
	
	private float _lifeTime = 0;
	
	void Update ()
	{	
		_lifeTime += Time.deltaTime;
		
		if(_lifeTime > 1f)
		{
			if(transform.position.y > 0)
			{
				_explosion.SetActive(true);
			}
			_smokeTrail.GetComponent<ParticleSystem>().enableEmission = false;
			GetComponent<Rigidbody>().drag = 5;
		}
		
		if(_lifeTime > 15f || transform.position.y < 0)
		{
			// The flag starts the teardown coroutine only once, because Update keeps running
			// during the five-second wait.
			if(!destroying)
			{
				destroying = true;
				StartCoroutine("DestroyOverTime");
				GetComponent<Rigidbody>().drag = 5;
			}
		}
	}
	
	private IEnumerator DestroyOverTime()
	{
		_explosion.GetComponent<ParticleSystem>().Stop(true);
		yield return new WaitForSeconds(5f);
		Destroy(gameObject);
	}
}
