using UnityEngine;

namespace Elsarex.Framework{

    // ABOUT VIEWPORT:
    // Viewport in this context is a space in which a scene is being rendered.
    // this class contains utilities for translating coordinates between world space, camera view space and screen space.
    //
    // pos.x/y/z refer to world space coordinates
    // pos.x is compared against real world floating point distances.
    // for example in a pixel orthographic view pos.x is compared to x screen pixel values * 0.01f where 0.01f is 
    // pixel size. Procedure: Calculate orthographic size by calculating verticalOrthographicSize =  (verticalResolutionLimit / 2)* pixel factor and horizontalOrthographicSize =  (verticalResolutionLimit / 2)* pixel factor. After than if aspect ratio is bigger than virtual resolution set horizontalOrthographicSize to orthographicSize and compute verticalOrthographicSize. If aspect ratio is less than the virtual aspect ratio, set verticalOrthographicSize = orthographicSize and then compute horizontalOrthographicSize.
    //
    // viewportPos.x/y/z refer to camera viewport coordinates:
    // Viewport position of the camera. Camera.ViewportToWorldPoint is used to convert these coordinates into world space
    // normalized value representation, where the dimensions coorisponding to the ortographic size of the camera is 
    // expressed between 0 and 1. Z is the Z distance from the camera.
    //
    // screenPos.x/y refer to screen coordinates in pixels.
    //
    public static class Viewport<T> where T : View, new()
    {
        private static T viewType;

        private static Camera camera = null;
        private static Transform cameraTransform = null;

        // the viewports location in space
        public static Vector3 position;


        // create static properties
        static Viewport()
        {
            viewType = new T();

            Rebuild();
        }

        public static Vector3 Position
        {
            get
            {
                return position;
            }
            private set
            {
                position = value;
                cameraTransform.position = position;
            }
        
        }

        public static T View
        {
            get
            {
                return viewType;
            }
        }


        // create viewport
        public static void Rebuild()
        {
            Destroy();
            camera = View.Build();

            // pre-cache property
            cameraTransform = camera.transform;
        }

        public static void Destroy()
        {
            View.Destroy();
            cameraTransform = null;
        }


        // move the viewport instantly to a new position in space
        public static void SetCameraPosInstantly(Vector3 pos)
        {
            Position = pos;
        }

        // SPACE CONVERSIONS

        // set world position of object based on view coordinate
        public static void SetObjectPos(MonoCached monoCached, Vector3 viewPos, int layer)
        {
            monoCached.selfTransform.position = ViewportToWorld(viewPos, layer);
        }

        // change layer of object to target view camera's visibility layer
        public static void AssignToView(GameObject go)
        {
            AssignToView(go, false);
        }
        public static void AssignToView(GameObject go, bool assignChildren)
        {
            if(assignChildren == true)
            {
                Transform[] childTransforms = go.GetComponentsInChildren<Transform>(true);
                int viewCulllayer = View.ViewCullLayer;

                for(int i = 0, iLen = childTransforms.Length; i < iLen; i++)
                {
                    childTransforms[i].gameObject.layer = viewCulllayer;
                }
            }
            else
                go.layer = View.ViewCullLayer;
        }

        // convert viewport location to world space location
        public static Vector3 ViewportToWorld(Vector3 viewportPos, int layer)
        {
            float ortho = View.ViewportZtoWorld(layer, viewportPos.z);

            return ViewportToWorld(new Vector3(viewportPos.x, viewportPos.y, ortho));
        }
        public static Vector3 ViewportToWorld(Vector3 veiwportPos)
        {
            return camera.ViewportToWorldPoint(veiwportPos);
        }


        // convert world location to viewport location
        public static Vector3 WorldToViewport(Vector3 worldPos)
        {
            return camera.WorldToViewportPoint(worldPos);
        }


        // convert viewport size to world size
        public static Vector2 ViewportSizeToWorld(Vector2 size)
        {
            float aspect = camera.aspect;

            return new Vector2(size.x * aspect * View.OrthoSize, size.y * View.OrthoSize);
        }
        // convert viewport size to world size with no aspect
        public static Vector2 ViewportSizeToWorldAspectLess(Vector2 size)
        {
            return new Vector2(size.x * View.OrthoSize, size.y * View.OrthoSize);
        }

        // convert screen location to world space location
        public static Vector3 ScreenToWorld(Vector3 screenPos)
        {
            return camera.ScreenToWorldPoint(screenPos);
        }

        // convert world space locaction to screen location
        public static Vector3 WorldToScreen(Vector3 worldPos)
        {
            return camera.WorldToScreenPoint(worldPos);
        }

        public static RaycastHit Raycast(Vector2 viewPos)
        {
            RaycastHit hit;
            Vector3 screenPosWorld = ViewportToWorld(new Vector3(viewPos.x, viewPos.y, camera.nearClipPlane));
            Vector3 screenPosDir = cameraTransform.forward;

            Physics.Raycast(screenPosWorld, screenPosDir, out hit, camera.farClipPlane, camera.cullingMask);

            return hit;
        }

        public static RaycastHit[] RaycastAll(Vector2 viewPos)
        {
            Vector3 viewDir = cameraTransform.forward;
            Vector3 screenPosWorld = ViewportToWorld(new Vector3(viewPos.x, viewPos.y, camera.nearClipPlane));
            // http://answers.unity3d.com/questions/838135/use-raycast-straight-to-camera-direction-instead-o.html
            // direction of raycast is vector pointing towards facing direction of camera
            Vector3 screenPosDir = viewDir;

            return Physics.RaycastAll(screenPosWorld, screenPosDir, camera.farClipPlane, camera.cullingMask);
        }

    }
}
