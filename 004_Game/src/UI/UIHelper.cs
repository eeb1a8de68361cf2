/*
 * Static helpers for Unity UI: creating prefab instances under a parent with reset scale and
 * position, walking up the transform hierarchy to find a component or the root Canvas, pointing a
 * Canvas at the main camera, and coroutines that interpolate an alpha or a float over time.
 * FitImageToSize uses the private Fit to size an image's RectTransform to the largest size that
 * fits a box at the sprite's aspect ratio. The tween methods return IEnumerator and only advance
 * when run as coroutines, such as through StartCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace UI
{
    public static class UIHelper
    {
        public static GameObject CreateAligned(GameObject prefab, Transform parent)
        {
            var obj = Object.Instantiate(prefab);

            if (obj == null)
            {
                Debug.LogWarning("CreateAligned failed : Instantiate() returned null");
                return null;
            }

            var tr = obj.transform;

            // SetParent keeps the world transform by default, so scale and local position are then
            // reset to place the instance at the parent's origin with unit scale; rotation stays
            // as SetParent computed it.
            tr.SetParent(parent);
            tr.localScale = Vector3.one;
            tr.localPosition = Vector2.zero;

            return obj;
        }

        public static T CreateAligned<T>(T prefab, Transform parent)
            where T : MonoBehaviour
        {
            var obj = Object.Instantiate(prefab);

            if (obj == null)
            {
                Debug.LogWarning("CreateAligned<T> failed : Instantiate() returned null");
                return null;
            }

            var tr = obj.transform;

            tr.SetParent(parent);
            tr.localScale = Vector3.one;
            tr.localPosition = Vector2.zero;

            return obj;
        }

        public static T FindParent<T>(GameObject startingObject)
            where T : Behaviour
        {
            // The search starts at the parent, so a T on startingObject itself is never returned;
            // the nearest ancestor holding a T wins.
            var parent = startingObject.transform.parent;

            while (parent != null)
            {
                if (parent.GetComponent<T>())
                {
                    return parent.GetComponent<T>();
                }

                parent = parent.transform.parent;
            }

            return null;
        }

        public static Canvas FindRootCanvas(Object obj)
        {
            if (obj == null) return null;

            if (obj is GameObject)
            {
                // The cast selects the GameObject overload, so this call does not re-enter this
                // method.
                return FindRootCanvas(obj as GameObject);
            }
            else if (obj is Component)
            {
                return FindRootCanvas((obj as Component).gameObject);
            }

            return null;
        }

        public static Canvas FindRootCanvas(this GameObject obj)
        {
            if (obj == null) return null;

            Transform tr = obj.transform;

            while (tr != null)
            {
                // Unlike FindParent this checks the starting object too, and nested canvases that
                // are not root are passed over on the way up.
                var c = tr.GetComponent<Canvas>();

                if (c != null && c.isRootCanvas)
                {
                    return c;
                }

                // Next Parent
                tr = tr.transform.parent;
            }

            return null;
        }

        public static void SetCamera(Canvas c)
        {
            if (c)
            {
                // Set canvas to ScreenSpaceCamera render mode
                c.renderMode = RenderMode.ScreenSpaceCamera;

                // Camera should be in scene as MainCamera
                if (Camera.main != null)
                {
                    c.worldCamera = Camera.main;
                }
                else
                {
                    GameObject GO = GameObject.FindGameObjectWithTag("MainCamera");

                    if (GO != null)
                    {
                        c.worldCamera = GO.GetComponent<Camera>();
                    }
                    else
                    {
                        // Overlay mode needs no camera.
                        c.renderMode = RenderMode.ScreenSpaceOverlay;
                    }
                }

                // Reset canvas
                c.gameObject.SetActive(false);
                // Turning the object off and on again runs OnDisable and OnEnable on the canvas
                // and its children.
                c.gameObject.SetActive(true);
            }
        }

        public static IEnumerator TweenAlpha(Graphic img, float start, float end, float time)
        {
            if (start < 0 || end < 0 || start > 1 || end > 1)
            {
                Debug.LogError("UIHelper.TweenAlpha(): incorrect argument values");
                yield break;
            }

            // Equal endpoints set the alpha once and then wait out the duration, so the coroutine
            // still lasts time seconds.
            if (start == end)
            {
                // The colour is rebuilt as white with the given alpha, so any RGB tint on the
                // graphic is replaced.
                img.color = new Color(1f, 1f, 1f, start);
                yield return new WaitForSeconds(time);
                yield break;
            }

            if (time <= 0)
            {
                img.color = new Color(1f, 1f, 1f, end);
                yield break;
            }

            var progress = 0f;

            while (progress <= 1f)
            {
                float lerp = Mathf.Lerp(start, end, progress);

                img.color = new Color(1f, 1f, 1f, lerp);

                yield return new WaitForEndOfFrame();

                // Progress grows by the fraction of the duration that passed this frame; with time
                // 0.5 and frames of 0.1 s it goes 0, 0.2, 0.4 and so on until it exceeds 1, and
                // the last in-loop value may fall short of end, which the line after the loop sets
                // exactly.
                progress += Time.deltaTime / time;
            }

            img.color = new Color(1f, 1f, 1f, end);
        }

        public static IEnumerator TweenFloat
            (float start, float end, float time, UnityAction<float> onUpdate)
        {
            // Only negative endpoints and a missing callback are rejected; unlike TweenAlpha there
            // is no upper limit of 1.
            if (start < 0 || end < 0 || onUpdate == null)
            {
                Debug.LogError("TweenFloat(): incorrect argument values");
                yield break;
            }

            if (start == end)
            {
                onUpdate(start);
                yield return new WaitForSeconds(time);
                yield break;
            }

            if (time <= 0)
            {
                onUpdate(end);
                yield break;
            }

            var progress = 0f;

            while (progress <= 1f)
            {
                float lerp = Mathf.Lerp(start, end, progress);

                onUpdate(lerp);

                yield return new WaitForEndOfFrame();

                progress += Time.deltaTime / time;
            }

            onUpdate(end);
        }

        /// <summary>
        /// Adjusts the dimensions of image (in RectTransform) to fit the
        /// given size, while keeping its aspect ratio.
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="boxSize">Size limit</param>
        public static void FitImageToSize(Image img, Vector2 boxSize)
        {
            // img.sprite must be set, since its rect supplies the source size in pixels.
            var newSize = Fit(img.sprite.rect.size, boxSize);

            if (img.rectTransform != null)
            {
                img.rectTransform.SetSizeWithCurrentAnchors
                    (RectTransform.Axis.Horizontal, newSize.x);
                img.rectTransform.SetSizeWithCurrentAnchors
                    (RectTransform.Axis.Vertical, newSize.y);
            }
        }

        /// <summary>
        /// Project the given size into box of boxSize retaining image's
        /// aspect ratio.
        /// </summary>
        /// <param name="imageSize">Image size</param>
        /// <param name="boxSize">Limit size</param>
        /// <returns>Projected size</returns>
        private static Vector2 Fit(Vector2 imageSize, Vector2 boxSize)
        {
            float ratioX = boxSize.x / imageSize.x;
            float ratioY = boxSize.y / imageSize.y;

            // Use the smaller value of the two for both X and Y so that
            // projected size doesn't exceed the limit
            float smallestRatio = Mathf.Min(ratioX, ratioY);

            // A 200x100 sprite in a 50x50 box gives ratios 0.25 and 0.5, so 0.25 is used and the
            // result is 50x25; a smaller sprite is scaled up the same way, 10x10 into 50x50
            // becoming 50x50.
            return new Vector2(
                Mathf.Round(imageSize.x * smallestRatio),
                Mathf.Round(imageSize.y * smallestRatio)
            );
        }
    }
}
