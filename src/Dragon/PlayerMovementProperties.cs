/*
 * Holds the player's auto-target settings; OnEnable caches the squared lose distance, so 10
 * becomes 100, for cheap comparisons.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PlayerMovementProperties : MovementProperties
    {
        [Header("Auto Target")]
        public float autoTargetRadius = 2f;
        public float maxAutoTargetDirectionAngle = 10f;
        public float distanceToLoseAutoTarget = 10f;
        [NonSerialized]
        public float distanceToLoseAutoTargetSqr;
        
        private void OnEnable()
        {
            distanceToLoseAutoTargetSqr = distanceToLoseAutoTarget * distanceToLoseAutoTarget;
        }
    }
}
