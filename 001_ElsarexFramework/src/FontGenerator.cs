using UnityEngine;

namespace Elsarex.Framework
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public abstract class FontGenerator : MonoCachedGeneric<FontGenerator>
    {
        #region TYPES

        [System.Serializable]
        public struct Settings
        {
            public Vector2 anchor;
            public float cameraOrthoSize;
            public float lineWorldSize;
        }

        [System.Serializable]
        public class Metrics
        {
            public float borderWidth;
            public float baseLine;
            public float ascender;
            public float descender;
            public float fontFullHeight;
        }

        #endregion TYPES

        #region VARS

        public static readonly Vector2[] uv = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        public static readonly Vector2[] uvFlipped = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };

        [SerializeField]
        protected Metrics metrics = new Metrics();

        protected Settings prevSettings;
        protected bool builded;
        protected string text = string.Empty;
        protected int fontSize;
        protected Mesh textMesh;

        #endregion VARS

        #region PUBLIC_FUNC

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value ?? string.Empty;
                Rebuild();
            }
        }

        public abstract void EditorRebuildMetrics();

        public void UpdateMesh(Settings settings)
        {
            prevSettings = settings;

            float unitsPerPixel = settings.cameraOrthoSize / Screen.height;

            fontSize = Mathf.CeilToInt(settings.lineWorldSize / metrics.fontFullHeight / unitsPerPixel);

            Rebuild();
        }

        #endregion PUBLIC_FUNC

        #region PROTECTED_FUNC

        protected virtual void OnDestroy()
        {
            Destroy(textMesh);
        }

        protected abstract void RequestCharactersInTexture(string text, int size);

        protected abstract CharacterInfo GetCharacterInfo(char c, int size);

        #endregion PROTECTED_FUNC

        #region PRIVATE_FUNC

        private void Rebuild()
        {
            builded = false;

            if (textMesh == null)
            {
                textMesh = new Mesh();
                GetComponent<MeshFilter>().mesh = textMesh;
            }

            RequestCharactersInTexture(text, fontSize);

            Vector3[] vertices = new Vector3[text.Length * 4];
            Vector2[] uvs = new Vector2[text.Length * 4];
            int[] triangles = new int[text.Length * 6];

            float scale = prevSettings.lineWorldSize / (metrics.fontFullHeight * fontSize);
            float x = 0;

            for (int i = 0, v = 0, e = text.Length; (i < e); ++i, v += 4)
            {
                CharacterInfo characterInfo = GetCharacterInfo(text[i], fontSize);
                Rect vert = characterInfo.vert;
                Rect uvRect = characterInfo.uv;

                vertices[v] = new Vector3(x + vert.xMin, vert.yMax) * scale;
                vertices[v + 1] = new Vector3(x + vert.xMin, vert.yMin) * scale;
                vertices[v + 2] = new Vector3(x + vert.xMax, vert.yMin) * scale;
                vertices[v + 3] = new Vector3(x + vert.xMax, vert.yMax) * scale;

                for (int j = 0; j < 4; j++)
                {
                    Vector2 corner = characterInfo.flipped ? uvFlipped[j] : uv[j];

                    uvs[v + j] = new Vector2(corner.x * uvRect.width + uvRect.x, corner.y * uvRect.height + uvRect.y);
                }

                int t = i * 6;
                triangles[t] = v;
                triangles[t + 1] = v + 1;
                triangles[t + 2] = v + 2;
                triangles[t + 3] = v;
                triangles[t + 4] = v + 2;
                triangles[t + 5] = v + 3;

                x += characterInfo.width;
            }

            Vector3 offset = new Vector3(x * scale * prevSettings.anchor.x, metrics.fontFullHeight * fontSize * scale * prevSettings.anchor.y);

            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] -= offset;
            }

            textMesh.Clear();
            textMesh.vertices = vertices;
            textMesh.uv = uvs;
            textMesh.triangles = triangles;
            textMesh.RecalculateBounds();

            builded = true;
        }

        #endregion PRIVATE_FUNC
    }
}
