/*
 * Packs several textures into one render texture and rewrites their meshes' UVs to point into it.
 * Create sets each entry's rect to its texture size, and Packer places the rects and picks a
 * power-of-two size. Every texture is then drawn at its rect, and each mesh UV is mapped into its
 * normalised rect. Packer's sort reorders the entries, and the same TextureData objects carry the
 * placed rects from packing through rendering to UV remapping.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс для объединения картинок и меша из них в одну.
/// </summary>
public class UnionTexture
{
    /// <summary>
    /// Входные данные: текстура и меши, которые нужно объединить,
    /// необъязательно - координаты и собственный материал с своим шейдером.
    /// </summary>
    public class TextureData
    {
        public Texture texture;
        public Mesh[] meshes;
        /// <summary>
        /// Pixel placement in the atlas, written by Create and Packer; any value set by the caller
        /// is overwritten.
        /// </summary>
        public Rect rect;

        /// <summary>
        /// When set, this material draws the texture instead of the shared UnionTexture shader
        /// material.
        /// </summary>
        public Material customMaterial;
    }

    static Material renderMaterial;

    /// <summary>
    /// Метод для создания объединенной текстуры и меша.
    /// </summary>
    /// <param name="data">Входные: текстура + меш</param>
    /// <param name="buffer">Если указано - объединенный меш будет помещен именно в эту текстуру</param>
    public static RenderTexture Create(TextureData[] data, RenderTexture buffer = null)
    {
        for (int ia = 0, ib = data.Length; ia < ib; ia++)
            data[ia].rect = new Rect(0, 0, data[ia].texture.width, data[ia].texture.height);

        Vector2 size = Packer.Pack(ref data);
        // An oversized atlas only logs a warning; rendering continues at that size.
        if (size.x > 2048 || size.y > 2048)
            Debug.LogWarning("Размер текстуры больше 2048х2048: " + size);

        // Get RenderTexture.
        RenderTexture output = null;
        // A supplied buffer keeps its own size, and UVs are then normalised to the buffer's
        // dimensions rather than the packed size.
        if (buffer != null)
        {
            output = buffer;
            size.x = buffer.width;
            size.y = buffer.height;
        }
        else
        {
            output = new RenderTexture((int)size.x, (int)size.y, 0, RenderTextureFormat.ARGB32);
            output.Create();
            output.anisoLevel = 0;
        }

        // Draw all subtextures into one.
        RenderDataToTexture(data, size, ref output);

        // Convert coords from texture's ones to [0;1]
        for (int ia = 0, ib = data.Length; ia < ib; ia++)
        {
            Rect outrect = data[ia].rect;
            outrect.position = new Vector2(outrect.position.x / size.x, outrect.position.y / size.y);
            outrect.width /= size.x;
            outrect.height /= size.y;

            for (int i = 0, c = data[ia].meshes.Length; i < c; i++)
            {
                Vector2[] uv = data[ia].meshes[i].uv;
                for (int j = 0, f = uv.Length; j < f; j++)
                {
                    uv[j].x = uv[j].x * outrect.size.x + outrect.position.x;
                    // Packer's y grows downward while UV v grows upward, so v is flipped, offset
                    // and flipped back. For a rect at (0,0) covering half of each axis, v 1 stays
                    // 1 and v 0 becomes 0.5, the top half of the atlas.
                    uv[j].y = 1.0f - ((1.0f - uv[j].y) * outrect.size.y + outrect.position.y);
                }
                // Mesh.uv returns a copy, so the edited array must be assigned back.
                data[ia].meshes[i].uv = uv;
            }
        }

        return output;
    }

    /// <summary>
    /// Метод, который непосредственно рендерит данные в текстуру
    /// </summary>
    public static void RenderDataToTexture(TextureData[] data, Vector2 size, ref RenderTexture texture)
    {
        // The shared material is created once, on first use.
        if(renderMaterial == null)
            renderMaterial = new Material(Shader.Find("Custom/UnionTexture"));

        RenderTexture active = RenderTexture.active;
        Graphics.SetRenderTarget(texture);
        RenderTexture.active = texture;
        GL.Clear(false, true, new Color(0, 0, 0, 0));
        GL.PushMatrix();
        // Top is 0 and bottom is size.y, so drawing uses the same top-left origin as the packed
        // rects.
        GL.LoadProjectionMatrix(Matrix4x4.Ortho(0, size.x, size.y, 0, -1, 1));
        for (int ia = 0, ib = data.Length; ia < ib; ia++)
        {
            Rect rect = data[ia].rect;

            renderMaterial.mainTexture = data[ia].texture;
            if (data[ia].customMaterial != null)
                Graphics.DrawTexture(rect, data[ia].texture, data[ia].customMaterial);
            else
                Graphics.DrawTexture(rect, data[ia].texture, renderMaterial);
        }
        GL.PopMatrix();

        // Clearing mainTexture drops the reference to the last drawn texture.
        renderMaterial.mainTexture = null;
        // The previous active render texture is restored so later rendering is not redirected.
        RenderTexture.active = active;
    }

    /// <summary>
    /// Вспомогательный класс, который упаковывает текстуры в буфер для последующего их рендеринга в одну.
    /// </summary>
    public static class Packer
    {
        /// <summary>
        /// Node of free space. A leaf is an empty region; once a rect is placed in it, left holds
        /// the space to the rect's right in the same row, and down holds the full-width space
        /// below.
        /// </summary>
        class Node
        {
            public Node left, down;
            public Rect rect;
            public bool hasChildren;
            public Node(Node left, Node down, Rect rect)
            {
                this.left = left;
                this.down = down;
                this.rect = rect;
                hasChildren = left != null && down != null;
            }
        }

        /// <summary>
        /// Метод, который запаковывает все области в большие области,
        /// подходящего для скопления размера.
        /// </summary>
        /// <param name="rects">Все области для запаковывания</param>
        /// <returns>Итоговый размер буфера</returns>
        public static Vector2 Pack(ref TextureData[] rects)
        {
            // Tallest first, so each row's height is set by its first rect.
            System.Array.Sort(rects, (TextureData a, TextureData b) =>
            {
                if (a.rect.height < b.rect.height)
                    return 1;
                else
                    if (a.rect.height > b.rect.height)
                        return -1;
                    else
                        return 0;
            });

            float sum = 0;
            for (int ia = 0, ib = rects.Length; ia < ib; ia++)
                sum += rects[ia].rect.width * rects[ia].rect.height;
            float square = Mathf.Sqrt(sum);
            // Start width is 2 raised to the rounded-up base-2 log of the square root of the total
            // area; the height is halved when max*max/2 does not exceed that area. For 64x64,
            // 64x32 and 32x32 the area is 7168 and its root about 84.7, so max is 128, and 8192 >
            // 7168 keeps the root at 128x128.
            int power = Mathf.CeilToInt(Mathf.Log(square, 2));
            float max = Mathf.Pow(2, power), minus = max;
            if (minus * 0.5f * max <= sum)
                minus *= 0.5f;

            Node root = new Node(null, null, new Rect(0, 0, max, minus));
            Stack<Node> stack = new Stack<Node>();

            for (int j = 0, m = rects.Length; j < m; j++)
            {
                stack.Push(root);
                TextureData t = rects[j];

                Rect trect = t.rect;

                bool found = false;
                // Depth-first search: down is pushed before left, so the space beside placed rects
                // is tried before the space below them.
                while (stack.Count > 0)
                {
                    Node node = stack.Pop();
                    if (node.hasChildren)
                    {
                        stack.Push(node.down);
                        stack.Push(node.left);
                    }
                    else
                    {
                        if (trect.width <= node.rect.width && trect.height <= node.rect.height)
                        {
                            Rect nrect = node.rect;

                            // Guillotine split: the rest of the row to the rect's right, as tall
                            // as the rect, and everything below the rect across the node's full
                            // width.
                            Rect newRectLeft = new Rect(
                                nrect.xMin + trect.width,
                                nrect.yMin,
                                nrect.width - trect.width,
                                trect.height);

                            Rect newRectDown = new Rect(
                                nrect.xMin,
                                nrect.yMin + trect.height,
                                nrect.width,
                                nrect.height - trect.height);

                            node.left = new Node(null, null, newRectLeft);
                            node.down = new Node(null, null, newRectDown);
                            node.hasChildren = true;

                            trect.x = nrect.x;
                            trect.y = nrect.y;

                            t.rect = trect;
                            found = true;
                            break;
                        }
                    }
                }
                stack.Clear();

                // On failure every placement is discarded and packing restarts on a larger area. A
                // square doubles its width; otherwise the height grows to match the width, so
                // 128x64 becomes 128x128 and then 256x128.
                if (!found)
                {
                    // Set to -1 so that the loop's increment restarts at the first rect.
                    j = -1;

                    for (int ia = 0, ib = rects.Length; ia < ib; ia++)
                    {
                        rects[ia].rect.x = 0;
                        rects[ia].rect.y = 0;
                    }

                    if (max == minus)
                        max *= 2;
                    else
                        minus = max;
                    root = new Node(null, null, new Rect(0, 0, max, minus));
                }
            }
            return new Vector2(max, minus);
        }
    }
}
