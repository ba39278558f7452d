/*
 * Declares a float variable asset and a serializable reference that picks between it and a
 * constant.
 */
using UnityEngine;

namespace Sellaren
{
    [CreateAssetMenu(menuName = "Sellaren/Scriptable Variables/Float")]
    public class FloatVariable : ScriptableVariable<float> { }
    
    [System.Serializable]
    public class FloatReference : ScriptableReference<float, FloatVariable> { }
}
