// Stand-in for the Unity engine: UnityEngine.EventSystems.IMoveHandler.
namespace UnityEngine.EventSystems
{
    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }
}
