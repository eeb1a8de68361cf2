/*
 * Bends a UI graphic's mesh along a cosine wave. Each vertex's y rises by cos(x·π·scale +
 * phase)·amplitude plus yOffset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Sine")]
public sealed class SineUI : BaseMeshEffect {

	[SerializeField] private float phase;
	[SerializeField] private float yOffset;
	[SerializeField] private float scale = 10.0f;
	[SerializeField] private float amplitude = 35.0f;

	public override void ModifyMesh(VertexHelper vh)
	{
		List<UIVertex> verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);

		if (!IsActive() || verts == null) {
			return;
		}

		for (int i = 0, count = verts.Count; i < count; ++i) {
			UIVertex vert = verts[i];
			// Example: scale 10 repeats the wave every 0.2 units of x, and at x 0 with phase 0 the
			// rise is amplitude + yOffset.
			vert.position.y += Mathf.Cos(vert.position.x * Mathf.PI * scale + phase) * amplitude + yOffset;
			verts[i] = vert;
		}

		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}
}
