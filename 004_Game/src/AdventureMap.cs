/*
 * Lays out battle markers on a scrolling adventure map. BuildBattlePoints clones the anchor
 * template enough times to hold every battle and binds one AdventureMapPointVisual per battle to
 * an anchor. It then works out which battle is current and shrinks each clone to the anchors it
 * used. The visuals sit under a separate root rather than under the anchors. In every LateUpdate,
 * each anchor's world position is copied onto its visual, and visuals whose anchor lies outside a
 * band around y 0 are hidden.
 */
using System;
using System.Collections.Generic;
using Local;
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class AdventureMap : MonoBehaviour
{
    private int battlesCount;

    [SerializeField]
    private AdventureMapPointsTemplate pointsTemplate;

    [NonSerialized]
    private List<AdventureMapPoint> allBattlePoints = new List<AdventureMapPoint>();

    /// <summary>
    /// Maps each spawned visual to the anchor transform it follows; filled in BuildBattlePoints and
    /// read every LateUpdate.
    /// </summary>
    private Dictionary<AdventureMapPointVisual, Transform> pointToPointMap = new Dictionary<AdventureMapPointVisual, Transform>();

    /// <summary>
    /// Index of the current battle in the battles list, or -1 when none was found; the normalized
    /// position is 0 for -1.
    /// </summary>
    private int lastBattleIndex = -1;
    
    public AdventureMapPointVisual TutorialBattlePoint { get; private set; }

    public int LastBattleIndex
    {
        get { return lastBattleIndex; }
    }

    public void BuildBattlePoints(List<BattleInfo> battlesInfo, int prevAreasBattlesCount, 
        AdventureMapPointVisual pointPrefab, RectTransform pointsVisualsRoot, int lastBattleId)
    {
        this.battlesCount = battlesInfo.Count;

        // Rounds up: for 10 battles and 4 anchors per template, 10 / 4 = 2 and 10 > 8, so 3
        // templates give 12 anchors and 2 stay unused.
        int templatesCount = battlesCount / pointsTemplate.PointsCount;
        if (battlesCount > pointsTemplate.PointsCount * templatesCount)
            templatesCount += 1;

        allBattlePoints = new List<AdventureMapPoint>(pointsTemplate.PointsCount * templatesCount);
        var moreTemplates = new List<AdventureMapPointsTemplate>(10);
        for (int i = 0; i < templatesCount; i++)
        {
            var newTemplate = Instantiate(pointsTemplate);
            newTemplate.transform.SetParent(pointsTemplate.transform.parent, false);
            newTemplate.transform.SetAsLastSibling();
            // Each clone's anchors are appended in reverse index order, so reading the list from
            // its end gives the last clone's anchor 0, then anchor 1, and so on.
            for (int j = 0; j < newTemplate.PointsCount; j++)
                allBattlePoints.Add(newTemplate.PointByIndex(newTemplate.PointsCount - j - 1));
            moreTemplates.Add(newTemplate);
        }
        // The source template only served as the pattern for the clones; Unity removes it at the
        // end of the frame.
        Destroy(pointsTemplate.gameObject);

        lastBattleIndex = -1;
        AdventureMapPointVisual lastShowedPointPrefab = null;
        AdventureMapPointVisual prevShowedPointPrefab = null;
        for (int j = 0; j < battlesCount; j++)
        {
            prevShowedPointPrefab = lastShowedPointPrefab;
            lastShowedPointPrefab = Instantiate(pointPrefab);
            
            // Battle j takes the j-th anchor from the end: with 12 anchors, battle 0 uses the last
            // clone's anchor 0, and battle 9 uses the first clone's anchor 1, leaving that clone's
            // anchors 2 and 3 unused.
            var point = allBattlePoints[allBattlePoints.Count - j - 1];
            var curBattleInfo = battlesInfo[j];
            var nextBattleInfo = j < battlesCount - 1 ? battlesInfo[j + 1] : null;

            point.MarkAsUsed();

            lastShowedPointPrefab.transform.SetParent(pointsVisualsRoot, false);
            // Parked at y -100 until the next LateUpdate copies the anchor's position onto it.
            lastShowedPointPrefab.transform.position = new Vector3(0, -100);
            pointToPointMap.Add(lastShowedPointPrefab, point.transform);

            lastShowedPointPrefab.BattleInfo = curBattleInfo;
            // Numbers continue across areas: with 30 battles in earlier areas, the first battle
            // here is labeled 31, and only global battle 1 becomes the tutorial point.
            lastShowedPointPrefab.BattleNumber = prevAreasBattlesCount + j + 1;
            if (lastShowedPointPrefab.BattleNumber == 1)
            {
                TutorialBattlePoint = lastShowedPointPrefab;
            }
            if (lastShowedPointPrefab.IsLastBattle)
            {
                lastBattleIndex = j;

                // When the last battle was just won and the next one is not yet open, the previous
                // marker plays its complete animation and this one its open animation.
                if (StateAdventure.IsLastOpenedBattleWin && nextBattleInfo != null && !nextBattleInfo.IsOpened)
                {
                    if (prevShowedPointPrefab != null)
                        prevShowedPointPrefab.PlayCompleteAnimation();
                    lastShowedPointPrefab.PlayOpenAnimation();
                }
            }
        }

        // If no marker was flagged as the last battle, this falls back to the first battle that is
        // opened but not completed.
        if (lastBattleIndex < 0)
        {
            for (int i = 0; i < battlesCount; i++)
            {
                var curInfo = battlesInfo[i];
                if (curInfo != null && curInfo.IsOpened && !curInfo.IsCompleted)
                {
                    lastBattleIndex = i;
                    break;
                }
            }
        }

        #region Script for building points

        if (lastBattleId > 0)
        {
            if (lastBattleId < lastBattleIndex || lastBattleIndex == -1)
            {
                if (lastBattleId == battlesCount)
                    lastBattleIndex = -1;
                else
                    lastBattleIndex = lastBattleId + 1;
            }
        }

        #endregion

        // Runs after every bound anchor has been marked used, so each clone's height ends at its
        // last used anchor.
        foreach (var template in moreTemplates)
            template.FitToUsedPoints();
    }

    /// <summary>
    /// Считает позицию для батла который будет открыт или пройден
    /// </summary>
    /// <returns>нормализованная локальная позиция</returns>
    public float GetLastBattleNormalizedLocalPosition()
    {
        float result = 0;
        if (lastBattleIndex < 0 || battlesCount < 1)
            return result;
        // Indexes 0 to 2 pin to 0, and indexes above battlesCount - 3 pin to 1. In between, for 20
        // battles and index 10, mul is 5 / 4 = 1.25 and the result is (12 + 6.3 + 5.4) / 3 * 1.25
        // / 20 ≈ 0.494.
        if (lastBattleIndex < 3)
            result = 0;
        else if (lastBattleIndex > battlesCount - 4 + 1)
            result = 1;
        else
        {
            var maxMasteryViewCountFloor = battlesCount/4;
            var mul = maxMasteryViewCountFloor > 1 ? (float) maxMasteryViewCountFloor/(maxMasteryViewCountFloor - 1) : 1f;
            result = (1.2f*lastBattleIndex + 0.9f*(lastBattleIndex - 3) + 0.9f*(lastBattleIndex - 4))/3*mul/battlesCount;
        }
        return result;
    }

    public void RefreshPositions()
    {
        // Forcing a canvas update lets layout settle before anchor positions are read.
        Canvas.ForceUpdateCanvases();
        FetchVisualsPositions();
    }

    public void RefreshBackgroundTextureSize()
    {
        var rect = transform as RectTransform;
        var rawImage = GetComponent<RawImage>();
        // The V extent is the map height divided by 1920, offset 0.05 up; a map 3840 units high
        // gets a V range of 2.
        rawImage.uvRect = new Rect(0f, 0.05f, 1f, rect.sizeDelta.y/1920);
    }


    private void FetchVisualsPositions()
    {
        foreach (var visualPair in pointToPointMap)
        {
            // A visual follows its anchor only while the anchor's world y is strictly between -20
            // and 20; outside that band it is hidden and keeps its last position.
            if (visualPair.Value.position.y > -20f && visualPair.Value.position.y < 20f)
            {
                visualPair.Key.IsVisible = true;
                visualPair.Key.transform.position = visualPair.Value.position;
            }
            else
            {
                visualPair.Key.IsVisible = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Visuals are not children of the map, so they are destroyed here explicitly.
        foreach (var visualPair in pointToPointMap)
            Destroy(visualPair.Key.gameObject);
        pointToPointMap.Clear();
    }

    private void LateUpdate()
    {
        FetchVisualsPositions();
    }

}
