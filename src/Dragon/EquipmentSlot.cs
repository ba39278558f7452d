/*
 * A single equipment attachment point. It either swaps the mesh and material on a skinned renderer
 * or parents an item's transform to a joint, depending on isMeshSwap. The public Equip ignores
 * null items and picks the private overload that matches the slot's mode.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
  [Serializable]
  public class EquipmentSlot
  {
    public EquipmentType equipmentType;
    public bool isMeshSwap;

    public Transform parentJoint;
    public SkinnedMeshRenderer targetRenderer;

    public void Equip(IEquippable equipment)
    {
      if (equipment == null) return;
      if (isMeshSwap)
      {
        // Mesh and material are assigned exactly as returned, including null values.
        Equip(equipment.GetMesh(), equipment.GetMaterial());
      }
      else
      {
        // A null transform, which the stats assets return, means nothing is attached.
        var itemInstance = equipment.GetTransform();
        if (itemInstance != null)
        {
          Equip(itemInstance);
        }
      }
    }

    void Equip(Transform itemInstance)
    {
      if (isMeshSwap)
      {
        Debug.LogError("Slot is marked for Mesh Swap");
        return;
      }
      if (itemInstance == null)
      {
        Debug.LogError("Item has no 3D asset");
        return;
      }
      // Parenting the item and then zeroing its local position and rotation snaps it onto the
      // joint's pivot and orientation.
      itemInstance.SetParent(parentJoint);
      itemInstance.localPosition = Vector3.zero;
      itemInstance.localRotation = Quaternion.identity;
    }

    void Equip(Mesh newMesh, Material newMaterial)
    {
      if (!isMeshSwap)
      {
        Debug.LogError("Slot is marked for 3D asset");
        return;
      }
      // Assigning sharedMesh and sharedMaterial points the renderer at those assets without
      // creating per-renderer copies.
      targetRenderer.sharedMesh = newMesh;
      targetRenderer.sharedMaterial = newMaterial;
    }
  }
}
