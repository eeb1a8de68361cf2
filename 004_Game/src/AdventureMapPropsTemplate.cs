/*
 * Groups the decorations of one map section and fits the section's minimum height to the used
 * ones, the same way the anchor template does: Awake collects the child props and the
 * LayoutElement, callers mark props used, and FitToUsedProps sets the height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class AdventureMapPropsTemplate : MonoBehaviour
{
    [NonSerialized]
    private AdventureMapProp[] props;
    [NonSerialized]
    private LayoutElement layoutElement;

    [SerializeField]
    private float fittedAdditionalHeight;

    public int PropsCount
    {
        get { return props.Length; }
    }

    public AdventureMapProp PropByIndex(int index)
    {
        // Out-of-range indexes give null.
        if (index < 0 || index >= PropsCount)
            return null;
        return props[index];
    }

    /// <summary>
    /// Stops at the first prop that is used while the next is not, or at the last prop if it is
    /// used. Its position goes through the main camera into this rect's local space, and its local
    /// y plus fittedAdditionalHeight becomes minHeight; if no prop is used, minHeight is left as it
    /// was.
    /// </summary>
    public void FitToUsedProps()
    {
        var rect = transform as RectTransform;
        for (int i = 0; i < props.Length; i++)
        {
            var prop = props[i];
            var nextProp = i < props.Length - 1 ? props[i + 1] : null;
            var minimalHeightOn = false;
            if (nextProp != null)
                minimalHeightOn = prop.IsUsed && !nextProp.IsUsed;
            else
                minimalHeightOn = prop.IsUsed;
            if (minimalHeightOn)
            {
                var localPosOnCanvas = RectTransformUtility.WorldToScreenPoint(Camera.main, prop.transform.position);
                var localPointOnRect = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, localPosOnCanvas, Camera.main, out localPointOnRect);
                layoutElement.minHeight = localPointOnRect.y + fittedAdditionalHeight;
                break;
            }
        }
    }

    private void Awake()
    {
        layoutElement = GetComponent<LayoutElement>();
        props = GetComponentsInChildren<AdventureMapProp>();
    }
}
