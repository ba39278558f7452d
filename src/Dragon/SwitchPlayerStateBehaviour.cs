/*
 * Subclass of PlayerAnimationStateBehaviour that adds nothing to the inherited player reference.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SwitchPlayerStateBehaviour : PlayerAnimationStateBehaviour
    {

    }
}
