// Stand-in for the Unity engine: UnityEngine.EventSystems.ISelectHandler.
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
