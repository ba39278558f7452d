// Stand-in for the Fabric audio middleware: the action an event post asks for.
namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound,
        SetParameter,
        MusicSwitch
    }
}
