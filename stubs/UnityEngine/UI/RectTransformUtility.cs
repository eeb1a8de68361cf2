// Stand-in for Unity's RectTransformUtility (UnityEngine): screen/rectangle conversions by plain geometry.
// Without a camera (overlay canvas) screen pixels are world units.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
                return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        // Casts the screen ray onto the rectangle's plane.
        private static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam != null
                ? cam.ScreenPointToRay(screenPoint)
                : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(facing) < 1e-6f)
                return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
            if (distance < 0f)
                return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }
    }
}
