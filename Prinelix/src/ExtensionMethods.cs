/*
 * Static Unity helpers: a depth-first name search, and copying a pose plus attached projectiles
 * from one hierarchy onto another with matching child names, as the creature ragdolls do,
 * alongside small flag, format, unit, UI-navigation and fill helpers. FocusElement scrolls a
 * scroll view's content so a child becomes fully visible, and takes the needed shift from
 * GetOffsetToContainRect.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.UI;
using Rewired.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionMethods
{
	/// <summary>
	/// Depth-first preorder search: each child is tested before its own subtree, so a match deep
	/// under an earlier sibling wins over a later sibling. The transform itself is never tested,
	/// and the result is null when nothing matches.
	/// </summary>
	public static Transform FindInChildren(this Transform transform, string name)
	{
		var child_count = transform.childCount;

		for (var i = 0; i < child_count; i++)
		{
			var child = transform.GetChild(i);

			if (child.name == name)
			{
				return child;
			}

			var retVal = FindInChildren(child, name);

			if (retVal != null)
			{
				return retVal;
			}
		}

		return null;
	}

	public static float ToCelsius(this float fahrenheit)
	{
		// Multiplies by 0.555555 rather than 5/9, so results come out slightly low: 212 gives 180
		// * 0.555555 = 99.9999, not 100.
		return ((fahrenheit - 32) * 0.555555f);
	}

	public static void EnableColliders(this Collider[] colliders, bool enabled, bool isTrigger)
	{
		for (var i = 0; i < colliders.Length; ++i)
		{
			colliders[i].enabled = enabled;
			colliders[i].isTrigger = isTrigger;
		}
	}

	/// <summary>
	/// Copies the source's transforms to the destination. The destination's hierarchy does not need to match source.
	/// Transforms must have matched names.
	/// </summary>
	/// <param name="source">transform that has the transform data which should be copied to the destination.</param>
	/// <param name="destination">transform to which the source's transform data should be copied to. The destination's children dont need to match the source's children</param>
	public static void CopyTransformsToRecursive(this Transform source, Transform destination)
	{
		destination.position = source.position;
		destination.rotation = source.rotation;

		foreach (Transform t in destination)
		{
			// Find looks only at direct children of source, so an unmatched destination child
			// keeps its pose and its subtree is skipped.
			var value = source.Find(t.name);

			if (value)
			{
				CopyTransformsToRecursive(value, t);
			}
		}
	}

	public static void CopyProjectiles(this Transform source, Transform destination, IBase owner)
	{
		foreach(Transform t in destination)
		{
			var value = source.Find(t.name);
			if (value)
			{
				// Only projectiles under a source node on the projectile-hitbox layer move, each
				// onto the same-named destination node; the recursion below still descends every
				// matched pair.
				if (value.gameObject.layer == Layers.PROJECTILE_HITBOXES)
				{
					ProjectileObject[] projectiles = value.GetComponentsInChildren<ProjectileObject>();

					for (var i = 0; i < projectiles.Length; i++)
					{
						var p = projectiles[i];

						p.transform.parent = null;
						p.TransformParent = t;
						p.Parent();
						p.ProjectileMovement.Attached = owner;
					}
				}

				CopyProjectiles(value, t, owner);
			}
		}
	}

	/// <summary>
	/// Unlike CopyProjectiles, no names are matched: every projectile under any child of source
	/// goes onto the destination's own transform.
	/// </summary>
	public static void SimpleCopyProjectiles(this Transform source, IBase destination)
	{
		foreach (Transform t in source)
		{
			var projectiles = t.GetComponentsInChildren<ProjectileObject>();
			for (int i = 0; i < projectiles.Length; i++)
			{
				var p = projectiles[i];

				p.transform.parent = null;
				p.TransformParent = destination.transform;
				p.Parent();
				p.ProjectileMovement.Attached = destination;
			}

			SimpleCopyProjectiles(t, destination);
		}
	}

	public static bool HasFlag(this UsingConstraint value, UsingConstraint flag)
	{
		// True when any bit of flag is set in value, so a combined flag does not need all of its
		// bits.
		return (value & flag) != 0;
	}

	public static string ToPaddedString(this Version version)
	{
		// Minor and build are padded to two digits and revision is dropped: 1.2.3 gives "1.02.03".
		return string.Format("{0}.{1:00}.{2:00}", version.Major, version.Minor, version.Build);
	}

	public static void SetNavigation<T>(this T component, NavigationDirection direction, T element) where T : Component
	{
		var comp_selectable = component?.GetComponent<UnityEngine.UI.Selectable>();

		if (comp_selectable == null) { return; }

		var element_selectable = element?.GetComponent<UnityEngine.UI.Selectable>();

		if (element_selectable == null) { return; }		

		// Navigation is a struct, so this copy is edited and written back at the end. Explicit
		// mode follows only the selectOn fields, so the link is one-way and other directions keep
		// their stored targets.
		var navigation = comp_selectable.navigation;

		navigation.mode = Navigation.Mode.Explicit;

		switch (direction)
		{
			case NavigationDirection.Left:
				navigation.selectOnLeft = element_selectable;
				break;
		
			case NavigationDirection.Right:
				navigation.selectOnRight = element_selectable;
				break;
		
			case NavigationDirection.Up:
				navigation.selectOnUp = element_selectable;
				break;
		
			case NavigationDirection.Down:
				navigation.selectOnDown = element_selectable;
				break;
		}

		comp_selectable.navigation = navigation;
	}

	public static void SmoothFill(this IFilledImageViewAdapter image, float value, float smoothing)
	{
		// Each call closes DeltaTime * smoothing of the remaining gap: smoothing 10 at 0.02 s
		// closes 20 percent, and at 1 or more Lerp clamps so the fill snaps to value.
		image.Fill = Mathf.Lerp(image.Fill, value, PrinelixTime.DeltaTime * smoothing);
	}

	public static void FocusElement(this IScrollviewViewAdapter scrollview, Transform selectable)
	{
		var scroll_rect = (RectTransform)scrollview.transform;
		var child_rect = (RectTransform)selectable;
		var child_world = MathTools.TransformRect(child_rect.rect, child_rect, scroll_rect);
		var outer_rect = scroll_rect.rect;
		var inner_rect = scroll_rect.rect;
		
		if(MathTools.RectContains(inner_rect, child_world))
		{
			return;
		}

		if (!ExtensionMethods.GetOffsetToContainRect(inner_rect, child_world, out var offset))
		{
			return;
		}

		var content = (RectTransform)scrollview.Content.Transform;
		var pos = content.anchoredPosition;

		// Keeps content within its scroll range: a 300 high view over content with sizeDelta 1000
		// clamps y to 0..700.
		pos.x = Mathf.Clamp(pos.x + offset.x, 0, Mathf.Abs(outer_rect.width - content.sizeDelta.x));
		pos.y = Mathf.Clamp(pos.y + offset.y, 0, Mathf.Abs(outer_rect.height - content.sizeDelta.y));

		content.anchoredPosition = pos;
	}

	/// <summary>
	/// Returns false with a zero offset when child is larger than container on either axis;
	/// otherwise each axis gets the shift that brings the overflowing edge back inside. Example:
	/// container x 0..100 and child x 90..120 give offset.x = -20.
	/// </summary>
	public static bool GetOffsetToContainRect(Rect container, Rect child, out Vector2 offset)
	{
		offset = Vector2.zero;

		if (container.width < child.width)
		{
			return false;
		}

		if (container.height < child.height)
		{
			return false;
		}

		if (child.xMin < container.xMin)
		{
			offset.x += (container.xMin - child.xMin);
		}

		if (child.yMin < container.yMin)
		{
			offset.y += (container.yMin - child.yMin);
		}

		if (child.xMax > container.xMax)
		{
			offset.x += (container.xMax - child.xMax);
		}

		if (child.yMax > container.yMax)
		{
			offset.y += (container.yMax - child.yMax);
		}

		return true;
	}
}
