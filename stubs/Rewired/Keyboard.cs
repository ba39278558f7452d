// Stand-in for the Rewired input package: the keyboard controller. Its element ids are Unity key codes.
using UnityEngine;

namespace Rewired
{
    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard, "Keyboard")
        {
        }

        public KeyCode GetKeyCodeById(int elementIdentifierId)
        {
            return (KeyCode)elementIdentifierId;
        }
    }
}
