/*
 * Dragon defence asset that combines blocking rules, a blocked-hit sound, extra hearts, bonus
 * effects and the same damage modifiers as ArmourStats. PlayBlockedHit posts the stored sound
 * event ID through Fabric's event manager on the object it is given.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  [CreateAssetMenu(menuName = "Dragon/Combat/Dragon Defence Stats")]
  public class DragonDefenceStats : CXScriptableObject , IEquippable
  {
    public bool blockAllDamageFromPhysicalAttacks = false;
    /// <summary>
    /// EnumFlags lets several elemental types be combined in a single value.
    /// </summary>
    [EnumFlags]
    public ElementalType blockElementalTypes;

    [SerializeField]
    string m_sndBlockedHitEvent;
    /// <summary>
    /// PlayBlockedHit posts this ID rather than the string above, so the ID must already hold a
    /// valid event before that call.
    /// </summary>
    [HideInInspector]
    public int sndBlockedHitEventID;

    [Space]
    public int numberOfHearts = 0;
    public ItemBonusEffect[] bonusEffects;

    [Header("Physical Resistances")]
    public float lightPhysicalDamageModifier = 1f;
    public float heavyPhysicalDamageModifier = 1f;
    public float axeDamageModifier = 1f;
    public float hammerDamageModifier = 1f;
    public float swordDamageModifier = 1f;

    [Header("Elemental Resistances")]
    public float fireDamageModifier = 1f;
    public float iceDamageModifier = 1f;
    public float electricityDamageModifier = 1f;
    public float poisonDamageModifier = 1f;

    [Header("Blocking")]
    [Range(0f, 1f)]
    public float baseBlockingResistDamage = 0.5f;

    public void PlayBlockedHit(GameObject parent)
    {
      Fabric.EventManager.Instance.PostEvent(sndBlockedHitEventID, Fabric.EventAction.PlaySound, parent);
    }

    #region IEquippable
    public Transform GetTransform() { return null; }
    public Mesh GetMesh() { return null; }
    public Material GetMaterial() { return null; }
    #endregion
  }
}
