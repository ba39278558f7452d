/*
 * Extends PostFabricEvent to set one of several named parameters on the inherited event, chosen by
 * index into an inspector array. It reuses the base event ID and target.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PostFabricMultiParamEvent : PostFabricEvent
    {
        [SerializeField]
        private string[] m_parametersName;

        public void SetParameterWithIndex(float value, int index)
        {
            // A null array or an index at or past its length logs an error naming this object and
            // sets nothing.
            if(null == m_parametersName || index >= m_parametersName.Length)
            {
                Debug.LogError("Wrong Parameters size in PostFabricMultiParamEvent " + name, this);
                return;
            }
            
            Fabric.EventManager.Instance.SetParameter(m_eventID, m_parametersName[index], value, m_playFromObject);
        }
    }
}
