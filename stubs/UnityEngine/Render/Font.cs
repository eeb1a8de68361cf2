// Stand-in for Unity's Font and CharacterInfo (UnityEngine). No glyphs are rasterised: characters
// requested at a size get plain monospaced metrics (half the size wide, one size tall, baseline at
// 0.8 of it) and an empty texture rectangle, so text layout still has sizes to work with.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public bool flipped;
    }

    public sealed class Font : Object
    {
        public delegate void FontTextureRebuildCallback();

        private readonly Dictionary<long, CharacterInfo> glyphs = new Dictionary<long, CharacterInfo>();

        public FontTextureRebuildCallback textureRebuildCallback { get; set; }
        public Material material { get; set; } = new Material((Shader)null);
        private const int DefaultSize = 16;

        public CharacterInfo[] characterInfo
        {
            get { return new List<CharacterInfo>(glyphs.Values).ToArray(); }
            set
            {
                glyphs.Clear();
                if (value != null)
                    foreach (CharacterInfo ci in value) glyphs[Key((char)ci.index, ci.size)] = ci;
            }
        }

        private static long Key(char c, int size) { return ((long)size << 16) | c; }

        public void RequestCharactersInTexture(string characters, int size)
        {
            if (characters == null) return;
            if (size <= 0) size = DefaultSize;
            foreach (char c in characters)
            {
                long key = Key(c, size);
                if (glyphs.ContainsKey(key)) continue;
                CharacterInfo ci = new CharacterInfo();
                ci.index = c;
                ci.size = size;
                ci.width = size * 0.5f;
                ci.vert = new Rect(0f, size * 0.8f, size * 0.5f, -size);
                ci.uv = new Rect(0f, 0f, 0f, 0f);
                glyphs[key] = ci;
            }
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            if (size <= 0) size = DefaultSize;
            return glyphs.TryGetValue(Key(ch, size), out info);
        }
    }
}
