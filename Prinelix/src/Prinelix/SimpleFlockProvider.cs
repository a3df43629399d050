/*
 * A flock provider whose flocks are the list serialized on the component, returned as-is without
 * copying.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Prinelix
{
	public class SimpleFlockProvider : FlockProvider
	{
		[SerializeField] private List<FlockData> _flocks;

		public override IList<FlockData> GetFlocks() => _flocks;
	}
}
