/*
 * Adds no behavior of its own: the extend and retract overrides only call the PuzzleDamager base
 * methods.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PuzzleFloorSpikes : PuzzleDamager
    {
        protected override void OnExtended()
        {
            base.OnExtended();
        }

        protected override void OnRetracted()
        {
            base.OnRetracted();
        }
    }
}
