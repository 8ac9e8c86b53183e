// Stand-in for the Unity engine (UnityEngine): Material keeping its colour, textures and floats by name, and Shader's global values. Draws nothing.

using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        /// <summary>A blank material (for Resources.Load placeholders).</summary>
        internal Material() { }

        /// <summary>A copy of the source's values.</summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            textureScales = new Dictionary<string, Vector2>(source.textureScales);
        }

        public Color color { get; set; } = Color.white;

        /// <summary>The scale of "_MainTex".</summary>
        public Vector2 mainTextureScale
        {
            get => textureScales.TryGetValue("_MainTex", out Vector2 v) ? v : new Vector2(1f, 1f);
            set => textureScales["_MainTex"] = value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) { textureScales[name] = value; }
    }

    /// <summary>Only the global values that materials would read; nothing reads them here.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
    }
}
