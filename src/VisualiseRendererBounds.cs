using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// For debugging renderer bounds, can be used to find out what they affect on screeen or in bounding system.
    /// </summary>
	public class VisualiseRendererBounds : MonoBehaviour
	{
        // Draw the Bounds in the editor
        private void OnDrawGizmos()
        {
            // Draws nothing without a Renderer. Bounds are world-space and axis-aligned, so the
            // box ignores rotation.
            Renderer r = GetComponent<Renderer>();
            if (r == null) return;

            Bounds b = r.bounds;
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(b.center, b.size);
        }
    }
}
