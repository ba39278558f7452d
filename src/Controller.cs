namespace Sellaren
{
    /// <summary>
    /// Base for what drives a pawn; AIController is the computer-run kind.
    /// </summary>
    public class Controller : BaseObject
    {
    }
}
