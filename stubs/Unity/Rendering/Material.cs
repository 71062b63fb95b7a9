// Stand-in of UnityEngine.Material: a shader name with property values and keywords held as data; nothing is rendered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        private Material() : this((Shader) null)
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = (int) RenderQueue.Geometry;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public LocalKeyword[] enabledKeywords => m_Keywords.Select(k => new LocalKeyword(k)).ToArray();

        /// <summary>True when the material holds a value for the property (there is no shader source to read its list from).</summary>
        public bool HasProperty(string name) => m_Properties.ContainsKey(name);

        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetInt(string name, int value) => m_Properties[name] = (float) value;
        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        /// <summary>A texture property comes with its scale and offset vector (name_ST), as in Unity.</summary>
        public void SetTexture(string name, Texture value)
        {
            m_Properties[name] = value;
            if (!m_Properties.ContainsKey(name + "_ST"))
            {
                m_Properties[name + "_ST"] = new Vector4(1f, 1f, 0f, 0f);
            }
        }


        public float GetFloat(string name) => m_Properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public int GetInt(string name) => (int) GetFloat(name);
        public Color GetColor(string name) => m_Properties.TryGetValue(name, out object v) && v is Color c ? c : default;
        public Texture GetTexture(string name) => m_Properties.TryGetValue(name, out object v) ? v as Texture : null;

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
    }
}
