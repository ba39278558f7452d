/*
 * Rebuilds the animator behaviour's enter and exit event IDs by prefixing their event names with a
 * VO identifier. Only events flagged as present are rebuilt. LoadAudioBanks calls it on enable.
 */
using Fabric;

namespace Sellaren
{
    public class FabricVOSoundBehaviour : FabricSoundBehavior
    {
        public void SetVOIdentifier(string voIdentifier)
        {
            if (m_hasEnterAudioEvent)
            {
                m_sfxEnterEventID = Fabric.EventManager.GetIDFromEventName(voIdentifier + m_sfxEnterEvent);
            }
            if (m_hasExitAudioEvent)
            {
                m_sfxExitEventID = Fabric.EventManager.GetIDFromEventName(voIdentifier + m_sfxExitEvent);
            }
        }
    }
}
