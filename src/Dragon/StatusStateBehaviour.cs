/*
 * Abstract base holding a CharacterStatus reference that is filled at runtime and is not
 * serialized with the animator asset.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public abstract class StatusStateBehaviour : StateMachineBehaviour
    {
        [System.NonSerialized]
        public CharacterStatus status;
    }
}
