/*
 * Subclasses InteractiveObject without adding members, so all behavior is inherited.
 */
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_COCONUT : InteractiveObject
	{
	}
}
