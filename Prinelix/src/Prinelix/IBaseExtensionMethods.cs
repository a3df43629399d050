/*
 * Detaches an object, then re-runs its Parent logic against a new parent transform.
 */
using UnityEngine;

namespace Prinelix
{
	public static class IBaseExtensionMethods
	{
		public static void ParentTo(this IBase obj, Transform transform)
		{
			obj.transform.parent = null;
			obj.TransformParent = transform;
			obj.Parent();
		}
	}
}
