// Stand-in for UnityEngine.Material (engine rendering asset; keeps its properties).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A material keeping its shader and a dictionary of property values by property id.</summary>
    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Material()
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
            properties = new Dictionary<int, object>(source.properties);
        }

        public Shader shader { get; set; }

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

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int id, Color value) => properties[id] = value;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        /// <summary>
        /// An unset id gives white here; Unity would give the shader's default.
        /// </summary>
        public Color GetColor(int id) => properties.TryGetValue(id, out object v) && v is Color c ? c : Color.white;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int id, float value) => properties[id] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        /// <summary>
        /// An unset id gives 0 here, not the shader's default as in Unity.
        /// </summary>
        public float GetFloat(int id) => properties.TryGetValue(id, out object v) && v is float f ? f : 0f;

        public void SetInt(string name, int value) => SetFloat(name, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int id, Vector4 value) => properties[id] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int id, Texture value) => properties[id] = value;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int id) => properties.TryGetValue(id, out object v) ? v as Texture : null;
    }
}
