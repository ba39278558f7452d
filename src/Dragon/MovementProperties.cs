/*
 * Asset that holds a character's speed, acceleration and turning speed for each movement mode
 * (run, sprint, strafe, rush, dodge). It is created from the Unity asset menu and edited in the
 * inspector.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Dragon/Character/Movement Properties")]
    public class MovementProperties : CXScriptableObject
    {
        /// <summary>
        /// The four base speeds have no initializer, so each is 0 unless the asset sets it.
        /// </summary>
        public float runSpeed;

        [Space]
        public float sprintSpeed;

        [Space]
        public float strafeSpeed;

        [Space]
        public float rushSpeed;

        public float runAcceleration = 8f;
        public float runAngularSpeed = 120f;

        public float sprintAcceleration = 12f;
        public float sprintAngularSpeed = 120f;

        [Space]
        public float dodgeSpeed = 20f;
        public float dodgeAcceleration = 20f;
        public float dodgeAngularSpeed = 120f;

        public float strafeAcceleration = 6f;
        public float strafeAngularSpeed = 120f;

        public float rushAcceleration = 30f;
        public float rushAngularSpeed = 120f;
    }
}
