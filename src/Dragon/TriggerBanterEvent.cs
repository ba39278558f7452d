using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Asks the game's banter system to play the sequence m_sequenceID.
    /// </summary>
    public class TriggerBanterEvent : TriggerEvent
    {
        [SerializeField]
        private string m_sequenceID;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.DragonGame.BanterSystem.TriggerSequence(m_sequenceID);
        }
    }
}
