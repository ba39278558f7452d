/// <summary>
/// Receives animation events forwarded by an AnimationEventForwarder.
/// </summary>
public interface IAnimationEventListener
{
    void HandleAnimationEvent(string eventID);
}
