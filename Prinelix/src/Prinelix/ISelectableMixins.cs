/*
 * Forwards select and deselect to the object's Selecting handler, doing nothing when it is null.
 */
namespace Prinelix
{
	public static class ISelectableMixins
	{
		public static void Select(this ISelectable selectable)
		{
			selectable.Selecting?.Select();
		}

		public static void Deselect(this ISelectable selectable)
		{
			selectable.Selecting?.Deselect();
		}
	}
}
