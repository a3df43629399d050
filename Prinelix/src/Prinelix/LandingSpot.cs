/*
 * A perch that birds of one species can claim. It registers itself with the LandingSpotController
 * singleton on Start and unregisters on destroy. The occupying bird sets Occupied and FlockChild
 * and calls Land to raise Landed.
 */
using UnityEngine;

namespace Prinelix
{
	public class LandingSpot : MonoBehaviour
	{
		public event EmptyEventHandler Landed;

		public FlockSpecies Species => _species;
		public FlockChild FlockChild { get; set; }
		public bool Occupied { get; set; }

		private LandingSpotController _landingSpotController = null;
		[SerializeField] private FlockSpecies _species = FlockSpecies.None;

		protected virtual void OnLanded()
		{
			Landed?.Invoke();
		}

		/// <summary>
		/// Called by the bird that claimed this spot once it sits on it.
		/// </summary>
		public void Land()
		{
			OnLanded();
		}

		private void Start()
		{
			_landingSpotController = Singleton<LandingSpotController>.Instance;
			if(_landingSpotController)
			{
				_landingSpotController.AddLandingSpot(this);
			}
		}

		private void OnDestroy()
		{
			if(FlockChild != null)
			{
				// A bird still sitting here is made to take off before the spot disappears.
				FlockChild.CurrentState = FlockChildState.TakingOff;
				FlockChild = null;
			}

			if (_landingSpotController)
			{
				_landingSpotController.RemoveLandingSpot(this);
			}

			// Clears listeners so nothing keeps a reference to the destroyed spot.
			Landed = null;
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(transform.position, 0.3f);
		}
	}
}
