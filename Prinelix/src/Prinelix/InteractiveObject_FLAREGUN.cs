/*
 * A held item that fires one flare per use while durability points remain, and swings its barrel
 * between 40 and -30 degrees about local X using LeanTween value tweens. Hold sets the barrel's
 * starting pose. Use spends a point in the ShootProjectile coroutine, which launches the flare
 * from the main camera, swings the barrel to 40, and after one second swings it back only if
 * durability is left.
 */
using System.Collections;
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_FLAREGUN : InteractiveObject
	{
		#region Inspector Variables
		[SerializeField]
		private Transform _barrel = null;

		[SerializeField]
		private GameObject _flareProjectile = null;

		[SerializeField]
		private AudioClip _emptyClip = null;
		#endregion

		#region Methods
		/// <summary>
		/// Nothing happens once durability reaches zero; otherwise the shot coroutine starts and
		/// the base use runs.
		/// </summary>
		public override void Use(IPlayer player)
		{
			if (DurabilityPoints > 0)
			{
				StartCoroutine(ShootProjectile());
				base.Use(player);
			}
		}

		public override void Hold(bool holding)
		{
			base.Hold(holding);
			if (holding && _barrel)
			{
				// Running tweens on this object are cancelled first, so an unfinished barrel tween
				// cannot overwrite the pose set here.
				LeanTween.cancel(gameObject);
				_barrel.localRotation = Quaternion.Euler(new Vector3(40, 0, 0));
				if (DurabilityPoints > 0)
				{
					// With flares left, the barrel eases from 40 to -30 degrees over one second.
					// An empty gun keeps it at 40.
					LeanTween.value(
						gameObject,
						AnimateBarrel,
						40,
						-30,
						1.0f)
						.setEase(LeanTweenType.easeInOutQuad);
				}
			}
		}

		private IEnumerator ShootProjectile()
		{
			// Durability is spent before the wait, so the check after the wait sees the updated
			// count.
			DurabilityPoints--;

			GameObject go = Instantiate(
				_flareProjectile,
				Camera.main.transform.position,
				Quaternion.identity) as GameObject;

			go.transform.position = Camera.main.transform.position;
			// The flare faces along the camera's forward and gets a velocity of 50 along that
			// direction.
			go.transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward);
			go.GetComponent<Rigidbody>().velocity = go.transform.forward * 50;

			LeanTween.value(
				gameObject,
				AnimateBarrel,
				-30,
				40,
				0.5f)
				.setEase(LeanTweenType.easeInOutQuad);

			// After a one second pause the barrel returns to -30, but only if a flare is left.
			// After the last flare it stays at 40.
			yield return new WaitForSeconds(1.0f);

			if (DurabilityPoints > 0)
			{
				LeanTween.value(
					gameObject,
					AnimateBarrel,
					40,
					-30,
					0.5f)
					.setEase(LeanTweenType.easeInOutQuad);
			}
		}

		private void AnimateBarrel(float rotation)
		{
			// The value is read as degrees about the local X axis, with Y and Z held at zero.
			_barrel.localRotation = Quaternion.Euler(rotation * new Vector3(1, 0, 0));
		}
		#endregion
	}
}
