using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Standard event for ending the game and transitioning to the credits prefab.
    /// </summary>
    public class TriggerEndCreditsEvent : TriggerEvent
    {
        [SerializeField]
        private GameObject m_creditsPrefab;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.ShowEndCreditsWithTransition(m_creditsPrefab));
        }
    }
}
