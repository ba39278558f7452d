/*
 * Turns a projectile hitting an elemental node into a state change for that node. The ordered pair
 * (projectile element, node element) is looked up in an ElementInteractionMatrix asset.
 * QueryInteraction only reports whether a result other than Nothing exists. ProcessInteraction
 * also routes that result to a per-result method, which raises OnInteractionHandled with Increased
 * or Decreased for the supported node types. GetMaterialColor separately maps a node element and
 * state to a display colour.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ElementInteractionHandler
    {
        public delegate void OnInteractionHandledHandler(ElementalState newState);
        /// <summary>
        /// Raised with the node's new state; with no subscribers, processing an interaction changes
        /// nothing.
        /// </summary>
        public event OnInteractionHandledHandler OnInteractionHandled;

        private ElementInteractionMatrix m_matrix;

        public ElementInteractionHandler(ElementInteractionMatrix matrix)
        {
            m_matrix = matrix;
        }

        /// <summary>
        /// A check only: no handler runs and no event is raised.
        /// </summary>
        public bool QueryInteraction(ElementalType nodeType, ElementalType projectileType)
        {
            ElementInteractionResult result;
            GetInteraction(nodeType, projectileType, out result);

            return result != ElementInteractionResult.Nothing;
        }

        /// <summary>
        /// A Nothing result and a missing matrix entry both stop here without logging.
        /// </summary>
        public void ProcessInteraction(ElementalType nodeType, ElementalType projectileType)
        {
            ElementInteractionResult result;
            GetInteraction(nodeType, projectileType, out result);

            if (result != ElementInteractionResult.Nothing)
            {
                HandleInteraction(nodeType, result);
            }
        }

        /// <summary>
        /// Matches the element by equality, so a combined flag value or any other element stays
        /// white. Fire in the Standard state gives magenta.
        /// </summary>
        public Color GetMaterialColor(ElementalType m_elementalType, ElementalState state)
        {
            Color color = Color.white;

            switch (m_elementalType)
            {
                case ElementalType.Fire:
                    color = GetFireStateColor(state);
                    break;

                case ElementalType.Ice:
                    color = GetIceStateColor(state);
                    break;

                case ElementalType.Electricity:
                    color = GetElectricityStateColor(state);
                    break;
            }

            return color;
        }

        private void GetInteraction(ElementalType nodeType, ElementalType projectileType, out ElementInteractionResult result)
        {
            // The matrix is keyed projectile first and node second; a missing pair counts as
            // Nothing.
            ElementInteraction interaction = m_matrix.GetInteraction(projectileType, nodeType);

            if (interaction != null)
            {
                result = interaction.Result;
            }
            else
            {
                result = ElementInteractionResult.Nothing;
            }
        }

        private void HandleInteraction(ElementalType nodeType, ElementInteractionResult result)
        {
            // Results without a case here are ignored without logging.
            switch (result)
            {
                case ElementInteractionResult.Freeze:
                    OnFrozen(nodeType);
                    break;

                case ElementInteractionResult.Ignite:
                    OnIgnited(nodeType);
                    break;

                case ElementInteractionResult.Melt:
                    OnMelted(nodeType);
                    break;

                case ElementInteractionResult.Extinguish:
                    OnExtinguished(nodeType);
                    break;

                case ElementInteractionResult.Absorb:
                    OnAbsorbed(nodeType);
                    break;

                case ElementInteractionResult.Electrify:
                    OnElectrified(nodeType);
                    break;
            }
        }

        //state change interactions

        private void OnExtinguished(ElementalType nodeType)
        {
            // Across these handlers, Ignite on fire, Freeze on ice and Electrify on electricity
            // increase the state. Extinguish on fire, Melt on ice and Absorb on fire or ice
            // decrease it. Other pairs among the three elements log a message, and other node
            // types fall through silently.
            switch (nodeType)
            {
                case ElementalType.Fire:
                    Invoke(ElementalState.Decreased);
                    break;

                case ElementalType.Ice:
                case ElementalType.Electricity:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void OnFrozen(ElementalType nodeType)
        {
            switch (nodeType)
            {
                case ElementalType.Ice:
                    Invoke(ElementalState.Increased);
                    break;

                case ElementalType.Fire:
                case ElementalType.Electricity:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void OnIgnited(ElementalType nodeType)
        {
            switch (nodeType)
            {
                case ElementalType.Fire:
                    Invoke(ElementalState.Increased);
                    break;

                case ElementalType.Ice:
                case ElementalType.Electricity:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void OnMelted(ElementalType nodeType)
        {
            switch (nodeType)
            {
                case ElementalType.Ice:
                    Invoke(ElementalState.Decreased);
                    break;

                case ElementalType.Fire:
                case ElementalType.Electricity:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void OnAbsorbed(ElementalType nodeType)
        {
            // Absorb is the only result that changes two node types.
            switch (nodeType)
            {
                case ElementalType.Ice:
                case ElementalType.Fire:
                    Invoke(ElementalState.Decreased);
                    break;

                case ElementalType.Electricity:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void OnElectrified(ElementalType nodeType)
        {
            switch (nodeType)
            {
                case ElementalType.Electricity:
                    Invoke(ElementalState.Increased);
                    break;

                case ElementalType.Ice:
                case ElementalType.Fire:
                    Debug.Log("Currently unsupported interaction. Please update, or let a coder know of any previous design changes to the Projectile-Node Matrix.");
                    break;
            }
        }

        private void Invoke(ElementalState newState)
        {
            // Raises the event only when it has subscribers.
            if (OnInteractionHandled != null)
            {
                OnInteractionHandled(newState);
            }
        }

        private Color GetIceStateColor(ElementalState state)
        {
            // Ice: grey when decreased, blue when standard, white when increased; any other state
            // stays white.
            Color color = Color.white;

            switch (state)
            {
                case ElementalState.Decreased:
                    color = Color.gray;
                    break;

                case ElementalState.Standard:
                    color = Color.blue;
                    break;

                case ElementalState.Increased:
                    color = Color.white;
                    break;
            }

            return color;
        }

        private Color GetFireStateColor(ElementalState state)
        {
            // Fire: grey, magenta or red for decreased, standard or increased.
            Color color = Color.white;

            switch (state)
            {
                case ElementalState.Decreased:
                    color = Color.gray;
                    break;

                case ElementalState.Standard:
                    color = Color.magenta;
                    break;

                case ElementalState.Increased:
                    color = Color.red;
                    break;
            }
            return color;
        }

        private Color GetElectricityStateColor(ElementalState state)
        {
            // Electricity: yellow for both decreased and standard, cyan when increased.
            Color color = Color.white;

            switch (state)
            {
                case ElementalState.Decreased:
                    color = Color.yellow;
                    break;

                case ElementalState.Standard:
                    color = Color.yellow;
                    break;

                case ElementalState.Increased:
                    color = Color.cyan;
                    break;
            }
            return color;
        }
    }
}
