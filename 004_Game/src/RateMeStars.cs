/*
 * Turns a press or drag over this rect into a star rating. The pointer's horizontal position
 * across the rect decides which star animators get their visibility bool set, and onChange then
 * reports the resulting count. Count is read back from the animators each time rather than stored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public sealed class RateMeStars : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    [SerializeField]
    string paramVisible = string.Empty;

    [SerializeField]
    Animator[] stars;

    [SerializeField]
    private GameObject SlotLoopAnim;

    public Action<int> onChange = (a) => { };

    public int Count
    {
        get
        {
            var result = 0;
            foreach (var star in stars)
            {
                if (star != null && star.GetBool(paramVisible))
                {
                    result++;
                }
            }
            return result;
        }
    }

    void Click(Vector2 pressPosition)
    {
        if(SlotLoopAnim != null)
        {
            SlotLoopAnim.SetActive(false);
        }
        var rectangle = transform as RectTransform;
        var size = rectangle.rect.size;

        var localPosition = rectangle.InverseTransformPoint(Camera.main.ScreenToWorldPoint(pressPosition));

        // Maps x to a fraction measured from half a width left of the pivot, so a centred pivot
        // gives 0 at the left edge and 1 at the right. Negative values clamp to 0; values past the
        // right edge are not clamped.
        var value = Mathf.Max(0, (localPosition.x + size.x * 0.5f) / size.x);

        for (int i = 0, n = stars.Length; i < n; i++)
        {
            if (stars[i] != null)
            {
                // Star i turns on when i/n <= value, so any press lights at least star 0. With 5
                // stars and value 0.5, stars 0, 1 and 2 (0, 0.2, 0.4) light and star 3 (0.6) does
                // not.
                stars[i].SetBool(paramVisible, (float)i / n <= value);
            }
        }
        onChange(Count);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        Click(eventData.pressPosition);
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        Click(eventData.position);
    }
}
