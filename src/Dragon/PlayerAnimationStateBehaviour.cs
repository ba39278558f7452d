/*
 * Abstract base for state behaviours that act on a Player. The player is handed in at runtime
 * through SetPlayer and is not serialized with the asset.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public abstract class PlayerAnimationStateBehaviour : StateMachineBehaviour
    {
        [System.NonSerialized]
        protected Player player;

        public void SetPlayer(Player player)
        {
            this.player = player;
        }
    }
}
