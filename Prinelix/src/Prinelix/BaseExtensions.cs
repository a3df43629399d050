/*
 * Sets a layer on a transform and every descendant, leaving any object already on the projectiles
 * layer unchanged.
 */
namespace Prinelix
{
	public static class BaseExtensions
	{
		public static void SetLayerRecursively(this UnityEngine.Transform transform, int layer)
		{
			if (transform.gameObject.layer != Layers.PROJECTILES)
			{
				transform.gameObject.layer = layer;
			}

			foreach (UnityEngine.Transform child in transform)
			{
				child.SetLayerRecursively(layer);
			}
		}
	}
}
