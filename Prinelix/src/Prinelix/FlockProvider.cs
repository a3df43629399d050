/*
 * An abstract behaviour that supplies a list of flock configurations through IFlockProvider.
 */
using System.Collections.Generic;
using FullInspector;

namespace Prinelix
{
	public abstract class FlockProvider : BaseBehavior, IFlockProvider
	{
		public abstract IList<FlockData> GetFlocks();
	}
}
