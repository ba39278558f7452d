/*
 * Declares an empty MonoBehaviour with no fields, methods or Unity callbacks.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PuzzleHitterCollisions : MonoBehaviour
    {
    }
}
