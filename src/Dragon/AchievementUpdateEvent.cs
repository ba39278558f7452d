/*
 * When triggered, reports the serialized achievement type to the global achievement manager,
 * ignoring the collider and sender it receives.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class AchievementUpdateEvent : TriggerEvent
    {
        [SerializeField]
        private DragonAchievementType m_Achievement;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.AchievementManager.AchievementUpdate(m_Achievement);
        }
    }
}
