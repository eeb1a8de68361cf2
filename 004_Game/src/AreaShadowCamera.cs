/*
 * Makes this camera render into a quarter-resolution texture, gives that texture to
 * shadowsMaterial, and copies the main camera's full position every LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AreaShadowCamera : Elsarex.Framework.MonoCached
{
	[SerializeField]
	Material shadowsMaterial;

	RenderTexture rt;

	protected override void Awake()
	{
		base.Awake();

		SetPosition();
		CreateRenderTexture();

		if (shadowsMaterial != null)
		{
			shadowsMaterial.mainTexture = rt;
		}
	}
	
	void OnDestroy()
	{
		if (shadowsMaterial != null)
		{
			// Cleared before the texture is released, so the material is not left holding a
			// destroyed texture.
			shadowsMaterial.mainTexture = null;
		}

		if (rt != null)
		{
			rt.Release();
			DestroyImmediate(rt);
			rt = null;
		}
	}

	void LateUpdate()
	{
		SetPosition();
	}

	void SetPosition()
	{
		var camera = UnityEngine.Camera.main;
		if (camera != null)
		{
			selfTransform.position = camera.transform.position;
		}
	}

	void CreateRenderTexture()
	{
		var format = RenderTextureFormat.ARGB32;
		// R8 keeps a single channel where the platform supports it; otherwise ARGB32 is used.
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
		{
			// Picking a format
			format = RenderTextureFormat.R8;
		}

		// Creating a render texture
		rt = new RenderTexture(Screen.width / 4, Screen.height / 4, 0, format, RenderTextureReadWrite.Linear);
		// The texture above is a quarter of the screen each way with integer division, so a 1920
		// by 1080 screen gives 480 by 270, and it has no depth buffer.
		rt.anisoLevel = 0;
		rt.filterMode = FilterMode.Bilinear;
		rt.wrapMode = TextureWrapMode.Clamp;
		rt.Create();

		GetComponent<Camera>().targetTexture = rt;
    }
}
