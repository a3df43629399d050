/*
 * Plays a tentacle reach that the boss uses for grab attacks. AttackTarget records the target's
 * position at that moment and plays Reach_1 forward. Update aims at that position, shows the mesh
 * only while an attack is active, and checks whether the grab point has come within 1 unit of the
 * target. A hit, or damage to the squid while the target is within 12 units, reverses the reach
 * from its current time to pull back. A reach that runs to its end plays Miss instead, and the
 * attack ends when the reversed reach returns to zero or the miss finishes.
 */
using Prinelix;
using UnityEngine;

public class Boss_Squid_Tentacle : MonoBehaviour
{
	private float _grabSpeed = 0.75f;
	[SerializeField] private Transform _Grab;
	private Animation _animation;
	[SerializeField] private SkinnedMeshRenderer _renderer;
	private Transform _target;
	private Vector3 _grabTarget;
	private float _reachDist;
	private bool _targetGrabbed;
	private bool _grabAttack;
	[SerializeField] private AudioClip _grabAudio;
	[SerializeField] private AudioClip _reachAudio;
	[SerializeField] private AudioClip _hitRaftAudio;
	AnimationState _animReach;
	AnimationState _animMiss;
	AnimationState _animGrab;
	// Start is called before the first frame update
	void Start()
	{
		_animation = GetComponent<Animation>();
		_animReach = _animation["Reach_1"];
		_animMiss = _animation["Miss"];
		_animGrab = _animation["Grab"];
		
		// ClampForever holds clips on their last frame so that their elapsed time can be compared
		// with their length. Grab plays once, on a higher layer over the reach.
		_animation.wrapMode = WrapMode.ClampForever;
		_animGrab.wrapMode = WrapMode.Once;
		_animGrab.layer = 2;
	}

	private void Update()
	{
		if(_renderer.enabled != _grabAttack)
		{
			_renderer.enabled = _grabAttack;
		}
		if (!_grabAttack)
			return;
		
		base.transform.LookAt(_grabTarget);
		
		//Grab Check
		float distance = Vector3.Distance(_Grab.position, _target.position);
		// _targetGrabbed makes the hit resolve only once per reach.
		if (distance < 1)
		{
			if (!_targetGrabbed)
			{
				_targetGrabbed = true;
				_reachDist = _animReach.time;
				HitTarget();
			}
		}
		
		//Track target
		float curHit = _animReach.length * _animReach.normalizedTime;

		if (curHit >= _animReach.length)
		{
			//Missed, set to miss animation
			MissTarget();
		}
		else if (_animReach.speed < 0 && curHit <= 0)
		{
			_grabAttack = false;
		}
		else
		{
			//Animate
			float curMiss = _animMiss.length * _animMiss.normalizedTime;
			if (curMiss >= _animMiss.length)
			{
				_grabAttack = false;
			}
		}
	}

	public void TakeDamage()
	{
		if (_grabAttack)
		{
			float distance = Vector3.Distance(_Grab.position, _target.position);
			if (distance < 12)
			{
				_reachDist = _animReach.time;
				_animation.Stop();
				_animation.CrossFade("Grab", 0.03f);
				_animReach.time = _reachDist;
				_animReach.speed = -_grabSpeed;
				_animation.Play("Reach_1");
			}
		}
	}
	
	public void AttackTarget(Transform target)
	{
		_grabAttack = true;
		_target = target;
		ReachForTarget();
	}
    
	private void ReachForTarget()
	{
		_targetGrabbed = false;
		_grabTarget = _target.position;
        
		if (_reachAudio != null)
		{
			Singleton<AudioManager>.Instance.PlaySound(_reachAudio, 1f);
		}
		_animation.Stop();
		_animGrab.time = 0;
		_animReach.time = 0;
		_animReach.speed = _grabSpeed;
		_animation.Play("Reach_1");
	}

	private void HitTarget()
	{
		_animation.Stop();
		_animation.CrossFade("Grab", 0.03f);
		_animReach.time = _reachDist;
		_animReach.speed = -_grabSpeed;
		_animation.Play("Reach_1");

		// Only the local player is affected. Three times in four the grab pulls them horizontally
		// toward the tentacle with no damage; otherwise the push throws them away along the full
		// 3D direction with 25 damage. Both add an upward component.
		if (_target == PlayerRegistry.LocalPlayer.transform)
		{
			if (Random.value < 0.75f)
			{
				Grab_Player();
			}
			else
			{
				Push_Player();
			}
		}
	}

	private void MissTarget()
	{
		_animation.Play("Miss");
	}

	void Grab_Player()
	{
		if (_grabAudio != null)
		{
			Singleton<AudioManager>.Instance.PlaySound(_grabAudio, 1f);
		}
		Vector3 myGroundPos = new Vector3(transform.position.x, _target.position.y, transform.position.z);
		Vector3 targetGroundPos = new Vector3(_target.position.x, _target.position.y, _target.position.z);
		Vector3 playerToSquidGround = myGroundPos - targetGroundPos;
		PlayerRegistry.LocalPlayer.Movement.AddVelocity(playerToSquidGround + Vector3.up, 3);
		PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(0, transform.position, "Tentacle");
	}

	void Push_Player()
	{
		if (_grabAudio != null)
		{
			Singleton<AudioManager>.Instance.PlaySound(_grabAudio, 1f);
		}
		Vector3 myGroundPos = transform.position;
		Vector3 targetGroundPos = _target.position;
		Vector3 playerToSquidGround = targetGroundPos - myGroundPos;
		PlayerRegistry.LocalPlayer.Movement.AddVelocity(playerToSquidGround + Vector3.up, 3);
		PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(25, transform.position, "Tentacle");
	}
}
