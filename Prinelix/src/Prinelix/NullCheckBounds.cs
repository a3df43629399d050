/*
 * Bounds check with no real test: every query logs an error and reports the position as out of
 * bounds.
 */
using UnityEngine;

namespace Prinelix
{
    public class NullCheckBounds : NullObject<NullCheckBounds>, ICheckBounds
    {
        public bool InBounds(Vector3 position)
        {
            Debug.LogError($"{nameof(NullCheckBounds)}::{nameof(InBounds)}:: Not implemented.");
            return false;
        }
    }
}
