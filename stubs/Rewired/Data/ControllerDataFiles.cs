// Stand-in for the Rewired input package: Rewired.Data.ControllerDataFiles, the asset of controller definitions (only referenced here, never read).
using UnityEngine;

namespace Rewired.Data
{
    public class ControllerDataFiles : ScriptableObject
    {
    }
}
