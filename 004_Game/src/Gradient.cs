/*
 * Recolours a UI graphic's mesh with a two-colour gradient, vertically by default or horizontally
 * when the flag is set. Each vertex's colour is interpolated from its position between the mesh's
 * smallest and largest coordinate on that axis. SetColors and GetColors let other components swap
 * or read the pair.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect 
{
    [SerializeField]
    private bool isHorizontal = false;
    [SerializeField]
    private Color32 topColor = Color.white;
    [SerializeField]
    private Color32 bottomColor = Color.black;

    public void SetColors(Color32 top, Color32 bottom)
    {
        topColor = top;
        bottomColor = bottom;
    }

    /// <summary>
    /// Returns a new array with the top colour first, so changing the array does not touch this
    /// component.
    /// </summary>
    public Color32[] GetColors() { return new Color32[] { topColor, bottomColor}; }

    public override void ModifyMesh(VertexHelper vh)
    {
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        if (!IsActive() || verts == null)
            return;

        var count = verts.Count;
        if (count < 1)
            return;

        if (isHorizontal)
        {
            float min = verts[0].position.x,
                  max = min;

            // One pass finds both limits. The else-if is enough because both limits start at the
            // first vertex, and a value above max cannot also be below min.
            for (int i = 1; i < count; i++)
            {
                float adjusterValue = verts[i].position.x;
                if (adjusterValue > max)
                    max = adjusterValue;
                else if (adjusterValue < min)
                    min = adjusterValue;
            }

            float deltaOfVert = max - min;

            for (int i = 0; i < count; i++)
            {
                UIVertex vertex = verts[i];
                // The minimum position gets bottomColor and the maximum gets topColor. For
                // example, with min 0, max 200 and x 50, the colour is a quarter of the way.
                vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.x - min) / deltaOfVert);
                verts[i] = vertex;
            }
        }
        else
        {
            float min = verts[0].position.y,
                  max = min;

            for (int i = 1; i < count; i++)
            {
                float adjusterValue = verts[i].position.y;
                if (adjusterValue > max)
                    max = adjusterValue;
                else if (adjusterValue < min)
                    min = adjusterValue;
            }

            float deltaOfVert = max - min;

            for (int i = 0; i < count; i++)
            {
                UIVertex vertex = verts[i];
                vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - min) / deltaOfVert);
                verts[i] = vertex;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
}
