using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Harmless critter: it never fights, and runs from whatever spots it or it sees. The companion
    /// does not count sheep as enemies.
    /// </summary>
    public class AIStateMachineBodySheep : AIStateMachineBodyEnemy
    {
        public override bool Combat(bool brodcast = false)
        {
            return Flee();
        }

        public override bool Spotted(GameObject other)
        {
            return Flee();
        }

        public override bool ComboAttack(int comboLevel)
        {
            return Flee();
        }
    }
}
