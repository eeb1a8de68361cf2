/*
 * Draws a quad the size of the main orthographic camera's view with the assigned material, in edit
 * mode too. The quad is built once in Awake, follows that camera's x and y every LateUpdate while
 * keeping its own depth, and its mesh is freed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class AreaShadow : Elsarex.Framework.MonoCached
{
	[SerializeField]
	Material material;

	MeshFilter filter;
	MeshRenderer renderer;
	Mesh mesh;

	protected override void Awake()
	{
		base.Awake();

		filter = GetComponent<MeshFilter>();
		renderer = GetComponent<MeshRenderer>();

		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.useLightProbes = false;
		renderer.sharedMaterial = material;

		// Needs Camera.main; without one the mesh stays null and the filter gets no mesh.
		CreateMesh();
		filter.sharedMesh = mesh;
		SetPosition();

		transform.localScale = new Vector3(100f, 100f, 1f);
	}

	void OnDestroy()
	{
		if (mesh != null)
		{
			// DestroyImmediate rather than Destroy, so the mesh is also freed in edit mode.
			DestroyImmediate(mesh);
			mesh = null;
		}
	}

	void LateUpdate()
	{
		SetPosition();
	}
	
	void CreateMesh()
	{
		var camera = Camera.main;
		if (camera == null) return;

		mesh = new Mesh();
		mesh.Clear();

		// Half extents: orthographicSize 5 and aspect 1.6 put the corners at x ±8 and y ±5, before
		// the 100 times scale set in Awake.
		float height = camera.orthographicSize;
		float width = camera.aspect * height;

		mesh.vertices = new Vector3[]
		{
			new Vector3(-width, height, 0f),
			new Vector3(width, height, 0f),
			new Vector3(width, -height, 0f),
			new Vector3(-width, -height, 0f)
		};
		mesh.uv = new Vector2[]
		{
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 0f)
		};
		// Both triangles, 0-1-2 and 2-3-0, wind clockwise when seen from negative z, which Unity
		// treats as the front.
		mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		mesh.Optimize();
		mesh.RecalculateBounds();
	}

	void SetPosition()
	{
		var camera = Camera.main;
		if (camera != null)
		{
			var position = camera.transform.position;
			position.z = selfTransform.position.z;
			selfTransform.position = position;
		}
	}
}
