using UnityEngine;

namespace Prinelix.Utilities
{
    public static class BravaNia
    {
        // True for null and for engine objects that have been destroyed, whatever the static type.
        public static bool IsNullOrDestroyed(this object obj)
        {
            return obj == null || (obj is Object unityObject && unityObject == null);
        }

        public static void Destroy(this Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }

        public static void DestroyAllChildren(Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        // Children leave at once, so the transform is empty when this returns.
        public static void DestroyAllChildrenImmediate(Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}
