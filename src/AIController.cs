/*
 * An empty Controller subclass; it adds no members or behaviour.
 */
using UnityEngine;

namespace Sellaren
{
    public class AIController : Controller
    {
    }
}
