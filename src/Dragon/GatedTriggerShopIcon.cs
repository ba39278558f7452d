/*
 * Picks which dialogue a shop icon plays based on the player's last completed objective. Start
 * builds a table with one entry per objective index, from 0 up to the highest enum value. Each
 * entry holds the configured dialogue for that objective or, failing that, the nearest earlier
 * one, with the base dialogue as the starting fallback. TriggerDialogue looks up the current
 * objective and fires that entry against the current exploration player's collider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class GatedTriggerShopIcon : TriggerShopIcon
    {
        [SerializeField]
        private List<GatedDialogue> m_mapping;

        private Dictionary<PlayerProgress.ObjectiveCompleted, TriggerDialogueEvent> m_hashedMapping;
#pragma warning disable IDE0051
        private void Start()
#pragma warning restore IDE0051
        {
             m_hashedMapping = new Dictionary<PlayerProgress.ObjectiveCompleted, TriggerDialogueEvent>();

            int max = (int)Enum.GetValues(typeof(PlayerProgress.ObjectiveCompleted)).Cast<PlayerProgress.ObjectiveCompleted>().Max();

            TriggerDialogueEvent last = m_dialougeEvent;
            // Carry-forward example: if only objective 2 is mapped to dialogue A, indices 0 and 1
            // get the base dialogue and every index from 2 up gets A.
            for(int i = 0; i <= max; i++)
            {
                // default
                m_hashedMapping.Add((PlayerProgress.ObjectiveCompleted)i, null);

                // If several entries share an objective, Find takes the first one. Entries with a
                // null dialogue are skipped, so the previous one carries forward.
                GatedDialogue mapping = m_mapping.Find(x => (int)x.objective == i);
                if (mapping != null && mapping.dialogue != null) 
                {
                    last = mapping.dialogue;
                }
                m_hashedMapping[(PlayerProgress.ObjectiveCompleted)i] = last;
            }
        }

        protected override void TriggerDialogue()
        {
            var obj = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
            // Nothing plays when the objective has no key or its entry is null, as happens when
            // the base dialogue is unset and no earlier mapping exists.
            if (m_hashedMapping.ContainsKey(obj) && m_hashedMapping[obj] != null)
            {
                var dragon = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().gameObject;
                m_hashedMapping[obj].Trigger(dragon.GetComponent<CapsuleCollider>(), gameObject);
            }
        }

    }

    [Serializable]
    public class GatedDialogue {
        public PlayerProgress.ObjectiveCompleted objective;
        public TriggerDialogueEvent dialogue;
    }

}
