/*
 * Marker attribute for string fields that hold a rumble profile id; it carries no data.
 */
using UnityEngine;

namespace Sellaren
{
    public class RumbleProfileIDAttribute : PropertyAttribute
    {
        public RumbleProfileIDAttribute()
        {

        }
    }
}
