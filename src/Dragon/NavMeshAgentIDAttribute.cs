/*
 * Empty PropertyAttribute used to tag serialized fields. It carries no data of its own.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class NavMeshAgentIDAttribute : PropertyAttribute
    {
    }
}
