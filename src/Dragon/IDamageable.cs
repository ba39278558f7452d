using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Anything a hit can damage: characters, puzzle pieces and destructibles.
    /// </summary>
    public interface IDamageable
    {
        void OnHit(Transform sender, int damage, DamageInfo damageInfo);

        /// <summary>
        /// Whether hitting this shakes the attacker's controller.
        /// </summary>
        bool CanRumble();

        /// <summary>
        /// Whether a projectile that hits this is used up.
        /// </summary>
        bool ConsumeSender(DamageInfo damageInfo);
    }
}
