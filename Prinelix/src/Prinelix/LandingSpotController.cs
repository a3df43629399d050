/*
 * Keeps the registry of landing spots and answers nearest-free-spot queries for birds.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	public class LandingSpotController : Singleton<LandingSpotController>
	{
		/// <summary>
		/// Starts with room for 100 entries to limit list reallocation as spots register.
		/// </summary>
		private List<LandingSpot> _landingSpots = new List<LandingSpot>(100);

		public void AddLandingSpot(LandingSpot landingSpot)
		{
			_landingSpots.Add(landingSpot);
		}

		public void RemoveLandingSpot(LandingSpot landingSpot)
		{
			_landingSpots.Remove(landingSpot);
		}

		public LandingSpot FindLandingSpot(FlockSpecies species, Vector3 position, float maxDistance, Predicate<LandingSpot> predicate)
		{
			// Shuffling first makes ties random: with the strict < below, the first of several
			// equally near spots in the shuffled order wins.
			_landingSpots.Shuffle();
			LandingSpot closestLandingSpot = null;
			// Starting from maxDistance² means only spots strictly closer than maxDistance can
			// win. With maxDistance 10, a spot exactly 10 away is skipped, and null is returned if
			// nothing qualifies.
			float closestSqrDistance = maxDistance.Sqr();

			for(int i = 0; i < _landingSpots.Count; i++)
			{
				if(_landingSpots[i].Species != species || _landingSpots[i].Occupied)
					continue;
				// A null predicate means no extra filter.
				if(predicate != null && !predicate.Invoke(_landingSpots[i]))
					continue;

				var sqrDistance = (_landingSpots[i].transform.position - position).sqrMagnitude;
				if(sqrDistance < closestSqrDistance)
				{
					closestLandingSpot = _landingSpots[i];
					closestSqrDistance = sqrDistance;
				}
			}

			return closestLandingSpot;
		}
	}
}
