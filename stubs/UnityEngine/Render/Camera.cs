// Stand-in for Unity's Camera and CameraClearFlags (UnityEngine). Nothing is rendered; the
// camera holds its settings and converts points between world, viewport and screen space with
// real projection math (orthographic or perspective, looking along its transform's forward, scale ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        private float m_Aspect = -1f;

        public Camera()
        {
            lock (cameras) cameras.Add(this);
        }

        internal override void OnCloned()
        {
            lock (cameras) cameras.Add(this);
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Width over height of the target, unless set.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
            set { m_Aspect = value; }
        }

        private static List<Camera> Live()
        {
            List<Camera> live = new List<Camera>();
            lock (cameras)
            {
                cameras.RemoveAll(c => c == null);
                foreach (Camera c in cameras)
                    if (c.enabled && c.gameObject.activeInHierarchy) live.Add(c);
            }
            return live;
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera[] allCameras { get { return Live().ToArray(); } }

        public void Render() { }

        private Vector3 LocalToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

        private Vector3 WorldToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        // Half the view height at the given distance from the camera.
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            return LocalToWorld(new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = WorldToLocal(position);
            float halfHeight = HalfHeight(local.z);
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f || halfWidth == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
        }

        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
