/*
 * Each frame places the object at the local player's position, raised by its own starting height.
 */
using Prinelix;
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
	private float _y;

	private void Awake()
	{
		_y = transform.position.y;
	}

	private void Update()
	{
		var pos = PlayerRegistry.LocalPlayer.Movement.transform.position;
		pos.y += _y;

		transform.position = pos;
	}
}
