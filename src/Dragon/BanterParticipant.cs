using Fabric;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// A character that plays its banter actions while enabled: each action ID is posted as a
    /// sound event from the character.
    /// </summary>
    public class BanterParticipant : BaseObject, IBanterReceiver
    {
        [SerializeField]
        private string m_participantID;

        protected override void OnEnable()
        {
            base.OnEnable();
            DragonGlobalAccessor.DragonGame.BanterSystem.RegisterListener(this, m_participantID);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The game may already be gone during teardown.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.BanterSystem.DeregisterListener(this);
            }
        }

        public void PerformAction(string actionID)
        {
            Fabric.EventManager.Instance.PostEvent(actionID, EventAction.PlaySound, null, gameObject);
        }
    }
}
