// Stand-in for the Unity engine: UnityEngine.Material (a store of shader properties).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, float> p in source.m_Floats)
            {
                m_Floats[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Color> p in source.m_Colors)
            {
                m_Colors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Vector4> p in source.m_Vectors)
            {
                m_Vectors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Texture> p in source.m_Textures)
            {
                m_Textures[p.Key] = p.Value;
            }
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            // This stub always uses the _MainTex property. Unity uses the property the shader
            // marks as its main texture and falls back to _MainTex only when there is none.
            get { return GetTexture(s_MainTex); }
            set { SetTexture(s_MainTex, value); }
        }

        // A property exists once something has set it (there is no shader source to list them).
        public bool HasProperty(int nameID)
        {
            return m_Floats.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Vectors.ContainsKey(nameID) || m_Textures.ContainsKey(nameID);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
        }

        public float GetFloat(int nameID)
        {
            float value;
            // A property never set reads 0 here. Unity returns the default value that the
            // material's shader declares for it.
            return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            m_Colors[nameID] = value;
        }

        public void SetVector(int nameID, Vector4 value)
        {
            m_Vectors[nameID] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            SetTexture(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            m_Textures[nameID] = value;
        }

        private Texture GetTexture(int nameID)
        {
            Texture value;
            return m_Textures.TryGetValue(nameID, out value) ? value : null;
        }
    }
}
