using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Shared LevelBounds kept as an asset.
    /// </summary>
    [CreateAssetMenu(menuName = "Dragon/Scriptable Variables/Level Bounds")]
    public class LevelBoundsVariable : ScriptableVariable<LevelBounds> { }

    /// <summary>
    /// Lets a field switch between a constant LevelBounds value and the shared variable.
    /// </summary>
    [System.Serializable]
    public class LevelBoundsReference : ScriptableReference<LevelBounds, LevelBoundsVariable> { }

    /// <summary>
    /// The playable area of a level, shared through a LevelBoundsVariable.
    /// </summary>
    [System.Serializable]
    public class LevelBounds
    {
    }
}
