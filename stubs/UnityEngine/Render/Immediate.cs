// Stand-in for Unity's immediate drawing (UnityEngine): Gizmos, GL and Graphics. Nothing is drawn;
// the gizmo colour, the GL projection and the render target are held as set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public sealed class GL
    {
        private static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
        private static Matrix4x4 projection = Matrix4x4.identity;

        public static void PushMatrix() { stack.Push(projection); }

        public static void PopMatrix()
        {
            if (stack.Count > 0) projection = stack.Pop();
        }

        public static void LoadProjectionMatrix(Matrix4x4 mat) { projection = mat; }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            projection = Matrix4x4.Ortho(left, right, bottom, top, -1f, 1f);
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public sealed class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
    }
}
