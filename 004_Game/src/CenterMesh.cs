/*
 * Moves every vertex of a UI graphic's mesh so that the mesh's bounding box is centred on the
 * rect's centre. It then shifts the mesh by the serialized offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Centers the mesh of uGUI elements with an optional offset.
/// </summary>

[AddComponentMenu("UI/Effects/CenterMesh")]
public class CenterMesh : BaseMeshEffect
{
	[SerializeField] private Vector2 offset = Vector2.zero;

    public override void ModifyMesh (VertexHelper vh)
    {
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        if (!IsActive() || verts == null)
            return;

		// Get current Rect
        RectTransform rt = transform as RectTransform;
		// Local vertex coordinates are measured from the pivot, so the rect centre sits at (0.5 -
		// pivot) * size. For example, with pivot (0, 0) and width 100 the centre is at x = 50, and
		// the pivot offset below adds this.
		Rect rect = rt.rect;

		// Compute pivot offset
		Vector2 pivotOffset = new Vector2 (-(rt.pivot.x - 0.5f) * rect.width, -(rt.pivot.y - 0.5f) * rect.height);

		// Get x and y limits
        float left = float.MaxValue;
        float right = float.MinValue;
        float bottom = float.MaxValue;
        float top = float.MinValue;

        // Example: vertices spanning x -10..30 give a centre of 10, so with a centred pivot and
        // zero offset every x moves by -10.
        foreach (UIVertex vert in verts)
        {
            Vector3 pos = vert.position;
			left = Mathf.Min(left, pos.x);
			right = Mathf.Max(right, pos.x);
			bottom = Mathf.Min(bottom, pos.y);
			top = Mathf.Max(top, pos.y);
        }

		// Get delta offset
		Vector2 delta = this.offset - new Vector2 ((right + left) * 0.5f, (top + bottom) * 0.5f) + pivotOffset;

		// Apply delta offset
		for (int i = 0, count = verts.Count; i < count; ++i)
        {
            UIVertex vert = verts [i];
            vert.position.x += delta.x;
            vert.position.y += delta.y;
            verts [i] = vert;
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
}
