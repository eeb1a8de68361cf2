/*
 * Groups the anchors of one map section and resizes the section to the anchors in use. Awake
 * collects the child anchors in hierarchy order, along with the LayoutElement. AdventureMap reads
 * anchors by index, marks the ones it binds, then calls FitToUsedPoints so that the section's
 * minimum height ends at its last used anchor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class AdventureMapPointsTemplate : MonoBehaviour
{
    [NonSerialized]
    private AdventureMapPoint[] points;
    [NonSerialized]
    private LayoutElement layoutElement;

    [SerializeField]
    private float fittedAdditionalHeight;

    public int PointsCount
    {
        get { return points.Length; }
    }

    public AdventureMapPoint PointByIndex(int index)
    {
        // Out-of-range indexes return null instead of throwing.
        if (index < 0 || index >= PointsCount)
            return null;
        return points[index];
    }

    /// <summary>
    /// Takes the first anchor that is used while the next one is not, or the last anchor if it is
    /// used. Its position is converted into this rect's local space through the main camera, and
    /// minHeight becomes that local y plus fittedAdditionalHeight; with no used anchor, minHeight
    /// stays unchanged.
    /// </summary>
    public void FitToUsedPoints()
    {
        var rect = transform as RectTransform;
        for (int i = 0; i < points.Length; i++)
        {
            var point = points[i];
            var nextPoint = i < points.Length - 1 ? points[i + 1] : null;
            var minimalHeightOn = false;
            if (nextPoint != null)
                minimalHeightOn = point.IsUsed && !nextPoint.IsUsed;
            else
                minimalHeightOn = point.IsUsed;
            if (minimalHeightOn)
            {
                var localPosOnCanvas = RectTransformUtility.WorldToScreenPoint(Camera.main, point.transform.position);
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
        points = GetComponentsInChildren<AdventureMapPoint>();
    }

}
