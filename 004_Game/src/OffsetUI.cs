/*
 * Translates every vertex of a UI graphic's mesh by a fixed serialized offset, and leaves the mesh
 * untouched when the offset is zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Offset")]
public sealed class OffsetUI : BaseMeshEffect {

	[SerializeField] private Vector2 offset = Vector2.zero;

	public override void ModifyMesh(VertexHelper vh)
	{
		List<UIVertex> verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);

		if (!IsActive() || verts == null || offset == Vector2.zero) {
			return;
		}

		// Only x and y change, so z and all other vertex data are kept.
		for (int i = 0, count = verts.Count; i < count; ++i) {
			UIVertex vert = verts[i];
			vert.position.x += offset.x;
			vert.position.y += offset.y;
			verts[i] = vert;
		}

		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}
}
