// Stand-in for the Unity engine: UnityEngine.UI.Graphic (holds its colour and material, by default the shared default UI material; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        private static Material s_DefaultMaterial;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material(new Shader { name = "UI/Default" });
                }
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }

        // Tests start with a fresh default material, as a script may change the shared one.
        internal static void ResetDefaultMaterial()
        {
            s_DefaultMaterial = null;
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
