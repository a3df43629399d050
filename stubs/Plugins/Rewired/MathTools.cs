// Stand-in for Rewired.Utils.MathTools: the rect helpers of Rewired's utilities.
using UnityEngine;

namespace Rewired.Utils
{
    public static class MathTools
    {
        // The rect given in from's local space, as the rect that bounds it in to's local space.
        public static Rect TransformRect(Rect rect, Transform from, Transform to)
        {
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                var corner = new Vector3(i % 2 == 0 ? rect.xMin : rect.xMax, i < 2 ? rect.yMin : rect.yMax, 0f);
                var p = to.InverseTransformPoint(from.TransformPoint(corner));
                xMin = Mathf.Min(xMin, p.x);
                yMin = Mathf.Min(yMin, p.y);
                xMax = Mathf.Max(xMax, p.x);
                yMax = Mathf.Max(yMax, p.y);
            }
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        // True when inner lies wholly inside outer.
        public static bool RectContains(Rect outer, Rect inner) =>
            inner.xMin >= outer.xMin && inner.xMax <= outer.xMax && inner.yMin >= outer.yMin && inner.yMax <= outer.yMax;
    }
}
