// Stand-in for Unity's Material and Shader (UnityEngine): a material is a named property bag
// (floats, colours, vectors, textures) on a shader; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Shaders ship with the build, so any name is found.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                int id;
                if (!propertyIds.TryGetValue(name, out id))
                {
                    id = propertyIds.Count + 1;
                    propertyIds[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private int owner;

        // Instantiate copies a material field by field; the copy takes its own tables on its first write.
        private void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            floats = new Dictionary<int, float>(floats);
            vectors = new Dictionary<int, Vector4>(vectors);
            textures = new Dictionary<int, Texture>(textures);
        }

        public Material(Shader shader)
        {
            owner = GetInstanceID();
            this.shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            owner = GetInstanceID();
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { Own(); floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { Own(); floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { float v; return floats.TryGetValue(nameID, out v) ? v : 0f; }

        public void SetColor(string name, Color value) { Own(); vectors[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { Own(); vectors[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { Vector4 v; return vectors.TryGetValue(nameID, out v) ? (Color)v : new Color(0f, 0f, 0f, 0f); }

        public void SetVector(string name, Vector4 value) { Own(); vectors[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { Own(); vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { Vector4 v; return vectors.TryGetValue(nameID, out v) ? v : Vector4.zero; }

        public void SetTexture(string name, Texture value) { Own(); textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { Own(); textures[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { Texture t; return textures.TryGetValue(nameID, out t) ? t : null; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            Own();
            foreach (KeyValuePair<int, float> kv in mat.floats) floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<int, Vector4> kv in mat.vectors) vectors[kv.Key] = kv.Value;
            foreach (KeyValuePair<int, Texture> kv in mat.textures) textures[kv.Key] = kv.Value;
        }
    }
}
