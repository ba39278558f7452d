using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Base script for a shield that equips to a player
  /// </summary>
  public class Shield : MonoBehaviour , IEquippable
  {
    [SerializeField]
    ShieldStats m_stats;

    public ShieldStats Stats => m_stats;

    /// <summary>
    /// Shields are parented to a joint as a 3D object and never mesh swapped.
    /// </summary>
    public Transform GetTransform() { return transform; }
    public Mesh GetMesh() { return null; }
    public Material GetMaterial() { return null; }

    public void PlayBlockedHit()
    {
      // Uses the event ID held in the stats asset.
      Fabric.EventManager.Instance.PostEvent(m_stats.sndBlockedHitEventID, Fabric.EventAction.PlaySound, gameObject);
    }
  }
}
