// Stand-in for TextMesh Pro: TMPro.TMP_SpriteAsset, a sprite sheet whose sprites are found by name.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_SpriteAsset : ScriptableObject
    {
        /// <summary>The names of the sheet's sprites, in index order.</summary>
        public List<string> spriteNames = new List<string>();

        /// <summary>The index of the first sprite with this name, or -1.</summary>
        public int GetSpriteIndexFromName(string name)
        {
            return spriteNames.IndexOf(name);
        }
    }
}
