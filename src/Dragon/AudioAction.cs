/*
 * Audio action choice; Play is value 0, so it is the default.
 */
namespace Sellaren.Dragon
{
    public enum AudioAction
    {
        Play,
        Stop
    }
}
