/*
 * Abstract base that holds the player and AI movement references. They are filled at runtime and
 * are not saved in the animator asset.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public abstract class MovementStateBehaviour : StateMachineBehaviour
    {
        [System.NonSerialized]
        public PlayerMovement playerMovement;

        [System.NonSerialized]
        public AIMovement AIMovement;
    }
}
