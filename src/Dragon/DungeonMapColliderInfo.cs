/*
 * Stores a corner position given as a percentage, a pixel resolution and a BoxCollider reference,
 * each serialized for the inspector and exposed through plain read/write properties that do no
 * validation.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class DungeonMapColliderInfo : MonoBehaviour 
{
    [SerializeField] private Vector2 m_collider2DCornerInPercentage;
    [SerializeField] private Vector2 m_resolutionInPixels;
    [SerializeField] private BoxCollider m_colliderRef;

    #region Properties
    public Vector2 Collider2dCornerInPercentage { get { return m_collider2DCornerInPercentage; } set { m_collider2DCornerInPercentage = value; } }
    public Vector2 ResolutionInPixels { get { return m_resolutionInPixels; } set { m_resolutionInPixels = value; } }
    public BoxCollider ColliderRef { get { return m_colliderRef; } set { m_colliderRef = value; } }
    #endregion
}
}
