/*
 * Adds a Rect helper that grows a rectangle outward on each side.
 */
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityRectExtensions
    {
        /// <summary>Return an expanded rectangle</summary>
        public static Rect Inflated(this Rect r, Vector2 delta)
        {
            // Each edge moves by delta, so (0,0,10,4) inflated by (1,1) becomes (-1,-1,12,6).
            return new Rect(
                r.xMin - delta.x, r.yMin - delta.y,
                r.width + delta.x * 2, r.height + delta.y * 2);
        }
    }
}
