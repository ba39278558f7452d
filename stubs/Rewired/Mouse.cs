// Stand-in for the Rewired input package: the mouse controller.
namespace Rewired
{
    public class Mouse : Controller
    {
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse, "Mouse")
        {
        }
    }
}
