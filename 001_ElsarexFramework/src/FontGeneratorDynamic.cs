/*
 * Wraps a dynamic Unity font as a text generator and gives it the font-specific operations:
 * requesting glyphs into the font texture and reading their character info. Build clones a static
 * prefab and builds the mesh from settings. EditorRebuildMetrics measures every glyph in the 1 to
 * 255 range to derive normalised metrics, and the pixel size for a request is taken from those
 * metrics. Because the font texture can be rebuilt at any time, a callback subscribed in Awake
 * (and moved by SetFont) re-requests the current text and rewrites the mesh UVs. It also rebuilds
 * the mesh over several frames after the application regains focus.
 */
using UnityEngine;
using System.Collections;
using System.Text;

namespace Elsarex.Framework
{
    public class FontGeneratorDynamic : FontGenerator, IPrefabStatic
    {
        #region VARS

        /// <summary>
        /// Dynamic font whose glyph texture backs the mesh; it can be shared between generators
        /// through SetFont, and this object's rebuild callback is attached to whichever font is
        /// current.
        /// </summary>
        [SerializeField]
        private Font font;

        #endregion VARS

        #region STATIC_CONSTR

        /// <summary>
        /// The clone is cast straight to FontGeneratorDynamic, so the prefab behind FontPath must
        /// carry this component; the mesh is built once from the given settings before the instance
        /// is returned.
        /// </summary>
        public static FontGeneratorDynamic Build<FontPath>(FontGenerator.Settings settings) where FontPath : IPrefabStaticPath, new()
        {
            FontGeneratorDynamic fontGenerator = (FontGeneratorDynamic)PrefabStatic<FontPath, FontGeneratorDynamic>.Prefab.Clone();

            fontGenerator.UpdateMesh(settings);
            
            return fontGenerator;
        }

        #endregion STATIC_CONSTR

        #region PUBLIC_FUNC

        /// <summary>
        /// Measures the font at a fixed request size of 100 and divides every result by it, so the
        /// stored metrics are fractions of the font size and can be scaled to any pixel size later.
        /// </summary>
        public override void EditorRebuildMetrics()
        {
            int size = 256;
            int requestSize = 100;

            StringBuilder stringBuilder = new StringBuilder(size);
            char newLineChar = System.Environment.NewLine.ToCharArray()[0];

			// Collects code points 1 to 255, leaving out the first character of the platform
			// newline and '\r', so every glyph in that range is rasterised and measured.
			for (int c = 1, e = size; (c < e); ++c)
            {
                char character = (char)c;

                if ((character != 0) &&
					(character != newLineChar) &&
					(character != '\r'))
                {
                   stringBuilder.Append(character);
                }
            }

            string text = stringBuilder.ToString();

            font.characterInfo = null;

            font.RequestCharactersInTexture(text, requestSize);
            // Point filtering stops neighbouring glyphs in the atlas from blending into each other
            // when the texture is sampled.
            font.material.mainTexture.filterMode = FilterMode.Point;

            CharacterInfo[] characterInfo = font.characterInfo;

            float fontAscender = float.MinValue;
            float fontBaseLine = float.MaxValue;
            float fontBorderWidth = float.MaxValue;

            // Across all glyphs, ascender takes the largest vert.yMin, baseline the smallest
            // vert.yMax and border the smallest vert.xMin; these extremes bound every glyph.
            for (int c = 0, e = characterInfo.Length; (c < e); ++c)
            {
                CharacterInfo character = characterInfo[c];

                Rect vert = character.vert;

                fontAscender = Mathf.Max(vert.yMin, fontAscender);
                fontBaseLine = Mathf.Min(vert.yMax, fontBaseLine);
				fontBorderWidth = Mathf.Min(vert.xMin, fontBorderWidth);
            }

            metrics = new Metrics();

            // Only a negative left edge means glyphs extend left of the pen position, so its
            // magnitude becomes the border; a left edge of -3 gives borderWidth 3 / 100 = 0.03,
            // while any non-negative edge gives 0.
            if (fontBorderWidth < 0)
            {
                fontBorderWidth = Mathf.Abs(fontBorderWidth);
            }
            else
            {
                fontBorderWidth = 0;
            }

            metrics.borderWidth = fontBorderWidth / requestSize;
            
            metrics.baseLine = 1f;
            // Worked example: a largest yMin of 80 and a smallest yMax of -20 give ascender (80 +
            // 1) / 100 = 0.81, descender (-20 + 1) / 100 = -0.19 and fontFullHeight 0.81 + 0.19 =
            // 1.0.
            metrics.ascender = (fontAscender + metrics.baseLine) / requestSize;
            metrics.descender = (fontBaseLine + metrics.baseLine) / requestSize;

            metrics.fontFullHeight = metrics.ascender + Mathf.Abs(metrics.descender);
        }

        /// <summary>
        /// Takes over the other generator's font and metrics; the callback is removed from the old
        /// font first, so a rebuild of that font no longer touches this mesh, and is then added to
        /// the new one.
        /// </summary>
        public void SetFont(FontGeneratorDynamic fontDyna)
        {
            font.textureRebuildCallback -= TextureRebuildCallBack;

            font = fontDyna.font;
            metrics = fontDyna.metrics;

            font.textureRebuildCallback += TextureRebuildCallBack;
        }

        /// <summary>
        /// Converts a world line height into a pixel font size: with orthographic size 5 and a
        /// screen 1000 pixels high, one pixel is 0.005 units, so lineWorldSize 0.5 with
        /// fontFullHeight 1.0 gives 0.5 / 1.0 / 0.005 = 100; CeilToInt rounds any fraction up.
        /// </summary>
        public void RequestCharactersInTexture(string text, FontGenerator.Settings settings)
        {
            float unitsPerPixel = settings.cameraOrthoSize / Screen.height;

            int fontSize = Mathf.CeilToInt(settings.lineWorldSize / metrics.fontFullHeight / unitsPerPixel);

            font.RequestCharactersInTexture(text, fontSize);
        }

        #endregion PUBLIC_FUNC

        #region PROTECTED_FUNC

        protected override void Awake()
        {
            base.Awake();

            font.textureRebuildCallback += TextureRebuildCallBack;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            font.textureRebuildCallback -= TextureRebuildCallBack;
        }

        protected override void RequestCharactersInTexture(string text, int size)
        {
            font.RequestCharactersInTexture(text, size);
        }

        protected override CharacterInfo GetCharacterInfo(char c, int size)
        {
            CharacterInfo characterInfo;

            font.GetCharacterInfo(c, out characterInfo, size);

            return characterInfo;
        }

        #endregion PROTECTED_FUNC

        #region PRIVATE_FUNC

        /// <summary>
        /// On regaining focus, a coroutine rebuilds the mesh at the end of each of the next eight
        /// frames, using the settings from the last build.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                StartCoroutine(DeferredRequestCharacters());
            }
        }

        private IEnumerator DeferredRequestCharacters()
        {
            for (int i = 0; i < 8; i++)
            {
                yield return new WaitForEndOfFrame();

                OnEnable();
            }
        }

        private void OnEnable()
        {
            UpdateMesh(prevSettings);
        }

        /// <summary>
        /// Runs when the font texture is rebuilt, which moves glyph UVs. builded is cleared while
        /// the work runs, so a callback raised by the request below returns early, and the callback
        /// is also skipped before the first build.
        /// </summary>
        private void TextureRebuildCallBack()
        {
            if (!builded)
            {
                return;
            }

            builded = false;
            
            font.RequestCharactersInTexture(text, fontSize);

            // In-place patching only works when the mesh still has four UVs per character;
            // otherwise assigning Text to itself rebuilds the mesh from scratch.
            if (text.Length * 4 == textMesh.uv.Length)
            {
                Vector2[] uvs = textMesh.uv;

                for (int i = 0, uvsIndex = 0, e = text.Length; (i < e); ++i, uvsIndex += 4)
                {
                    char c = text[i];
                    CharacterInfo characterInfo;

                    font.GetCharacterInfo(c, out characterInfo, fontSize);

                    Rect uvRect = characterInfo.uv;

                    for (int j = 0; j < 4; j++)
                    {
                        Vector2 uv = FontGenerator.uv[j];

                        if (characterInfo.flipped)
                        {
                            uv = FontGenerator.uvFlipped[j];
                        }

                        // Maps the quad corner into the glyph's atlas rectangle: corner (1, 0) on
                        // a rect at x 0.25 with width 0.1 gives u = 1 * 0.1 + 0.25 = 0.35.
                        uv.x = uv.x * uvRect.width + uvRect.x;
                        uv.y = uv.y * uvRect.height + uvRect.y;

                        uvs[uvsIndex + j] = uv;
                    }
                }

                textMesh.uv = uvs;
            }
            else
            {
                Text = Text;
            }

            builded = true;
        }

        #endregion PRIVATE_FUNC

        #region IPrefabStatic

        void IPrefabStatic.PrefabStaticEvent(PrefabStaticEventType prefabStaticEvent)
        {
        }

        #endregion IPrefabStatic
    }
}
