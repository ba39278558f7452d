// Stand-in for the Unity engine: UnityEngine.Renderer (holds its materials; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            set
            {
                if (m_SharedMaterials.Length == 0)
                {
                    m_SharedMaterials = new Material[1];
                }
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        // As in Unity, reading the materials gives this renderer its own copies of the shared ones, once.
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_SharedMaterials.Length; i++)
                    {
                        if (m_SharedMaterials[i] != null)
                        {
                            m_SharedMaterials[i] = new Material(m_SharedMaterials[i]);
                        }
                    }
                    m_Instanced = true;
                }
                return (Material[])m_SharedMaterials.Clone();
            }
        }

        // No mesh data is kept, so the bounds are the point where the renderer stands.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
