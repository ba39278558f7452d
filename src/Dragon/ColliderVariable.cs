/*
 * Declares a Collider variable asset and a serializable reference that picks between it and a
 * constant.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Dragon/Scriptable Variables/Collider")]
    public class ColliderVariable : ScriptableVariable<Collider> { }
    
    [System.Serializable]
    public class ColliderReference : ScriptableReference<Collider, ColliderVariable> { }
}
