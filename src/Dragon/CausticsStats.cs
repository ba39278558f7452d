/*
 * An asset created from the editor menu that holds caustics settings. ApplyValuesToMaterial copies
 * them by property name into the referenced material, and SetEnvironmentCausticts calls it at
 * scene start.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    [CreateAssetMenu(menuName = "Dragon/Environment/Caustics Stats")]
    public class CausticsStats : CXScriptableObject {
        [Header("Material")]
        public Material material;
        [Header("Smoothness Texture")]
        public Texture CaustictSmoothnessTexture;
        [Header("Values")]
        public float CausticsSoftness;
        public Color CausticsColor;
        public float XTop;
        public float XBottom;
        public float YTop;
        public float YBottom;
        public float CausticsScale;
        [Header("Optional Values")]
        public float CausticsExtraHeight;

        /// <summary>
        /// Does nothing when no material is assigned. It writes straight into the referenced
        /// Material, so every renderer that shares that material sees the new values.
        /// </summary>
        public void ApplyValuesToMaterial() {
            if (material != null) {
                material.SetTexture("_CausticSmoothnessTexture", CaustictSmoothnessTexture);
                material.SetFloat("_CausticsSoftness", CausticsSoftness);
                material.SetColor("_CausticsColor", CausticsColor);
                material.SetFloat("_XTop", XTop);
                material.SetFloat("_XBottom", XBottom);
                material.SetFloat("_YTop", YTop);
                material.SetFloat("_YBottom", YBottom);
                material.SetFloat("_CausticsScale", CausticsScale);

                // Zero is treated as unset, so the material keeps whatever _CausticsExtraHeight it
                // already had. This optional value therefore cannot be set back to zero here.
                if(CausticsExtraHeight != 0) {
                    material.SetFloat("_CausticsExtraHeight", CausticsExtraHeight);
                }
            }
        }
    }
}
