/*
 * Stores element interaction rules in a project asset created from the Dragon menu, as a
 * serialized list of ordered element pairs, each with a result. GetInteraction searches the list
 * linearly for an exact (A, B) match. SetInteraction uses it to update an existing entry or append
 * a new one, so each ordered pair set through it is stored once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Dragon/Element Interaction Matrix")]
    public class ElementInteractionMatrix : ScriptableObject
    {
        /// <summary>
        /// If a pair were listed twice, the first match would win.
        /// </summary>
        [SerializeField, HideInInspector] private List<ElementInteraction> m_interactions = new List<ElementInteraction>();

        /// <summary>
        /// Pairs are ordered, so (Fire, Ice) and (Ice, Fire) are separate entries, and flag values
        /// must match exactly. Returns null when nothing matches.
        /// </summary>
        public ElementInteraction GetInteraction(ElementalType elementA, ElementalType elementB)
        {
            for (int i = 0; i < m_interactions.Count; i++)
            {
                if (m_interactions[i].ElementA == elementA && m_interactions[i].ElementB == elementB)
                {
                    return m_interactions[i];
                }
            }

            return null;
        }

        public void SetInteraction(ElementalType elementA, ElementalType elementB, ElementInteractionResult result)
        {
            ElementInteraction interaction = GetInteraction(elementA, elementB);

            if (interaction == null)
            {
                m_interactions.Add(new ElementInteraction(elementA, elementB, result));
            }
            else
            {
                // The returned entry is the stored object, since ElementInteraction is a class, so
                // this edits the list item in place.
                interaction.Result = result;
            }
        }
    }

    [System.Serializable]
    public class ElementInteraction
    {
        [SerializeField] private ElementalType m_elementA;
        [SerializeField] private ElementalType m_elementB;
        [SerializeField] private ElementInteractionResult m_result;

        public ElementInteraction(ElementalType elementA, ElementalType elementB, ElementInteractionResult result)
        {
            m_elementA = elementA;
            m_elementB = elementB;
            m_result = result;
        }

        public ElementalType ElementA { get { return m_elementA; } }
        public ElementalType ElementB { get { return m_elementB; } }
        public ElementInteractionResult Result { get { return m_result; } set { m_result = value; } }
    }
}
