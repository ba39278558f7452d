using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// An event for updating the airstrike state upon saving.
    /// </summary>
    public class UnlockAirstrikeEvent : TriggerEvent
    {
        [SerializeField]
        private AirstrikeType m_airstrikeType = AirstrikeType.None;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // The inspector default is None, so an unset event passes None to the unlock call.
            DragonGlobalAccessor.PlayerProgress.UnlockAirstrike(m_airstrikeType);
        }
    }
}
