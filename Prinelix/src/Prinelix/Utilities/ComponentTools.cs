using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class ComponentTools
    {
        // The first component on the same object that implements T.
        public static T GetInterface<T>(this Component component) where T : class
        {
            return component.GetComponent<T>();
        }

        // Depth first through all descendants; null when none has the name.
        public static Transform FindNestedChild(this Transform transform, string name)
        {
            foreach (Transform child in transform)
            {
                Transform found = child.name == name ? child : child.FindNestedChild(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Projectiles stuck in the object (its descendants) are freed before it is stored, moved or
        // removed: they leave it, get their physics back and go to their usual parent.
        public static void CheckForProjectilesInChildren(this Transform transform)
        {
            foreach (Component component in transform.GetComponentsInChildren<Component>(true))
            {
                if (component is IProjectile projectile && component.transform != transform)
                {
                    component.transform.parent = null;
                    projectile.Reset();
                    if (component is IBase projectileBase)
                    {
                        projectileBase.TransformParent = null;
                        projectileBase.Parent();
                    }
                }
            }
        }
    }
}
