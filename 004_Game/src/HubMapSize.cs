/*
 * Builds the hub map at start. Every area that has a prefab in the hub area folder is
 * instantiated, and coming-soon tiles from the inspector list fill in ids not yet shown. After a
 * short wait the tiles are placed one after another along a square spiral around the hub. This
 * object's RectTransform is then resized to the bounding box of the hub and the areas, so the
 * ScrollRect can scroll over it. LoadMap and InitializeMap run the same spiral counters from the
 * same start values, so the stop test for coming-soon tiles gives the same result in both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Local;

//Служит для автонастройки размеров маски и области Scroll
[RequireComponent(typeof(RectTransform))]
public class HubMapSize : MonoBehaviour
{
    private const string TEXTURES_PATH = "hub/areaPrefabs/";

    #pragma warning disable 649 // Variable '...' is never assigned to, and will always have its default value 'null'
    [SerializeField] private RectTransform hubTransform;
    [SerializeField] private RectTransform cloudsParent;
    [SerializeField] private ScrollRect scrollRect;
    /// <summary>
    /// Coming-soon tiles in placement order; an entry is skipped when its id already belongs to a
    /// loaded area or an earlier entry.
    /// </summary>
    [SerializeField] private ComingSoonInfo[] comingSoonInfo;
    private readonly List<int> lockedAreaIDs = new List<int>();
    #pragma warning restore 649 // Variable '...' is never assigned to, and will always have its default value 'null'

    [System.Serializable]
    private struct ComingSoonInfo
    {
        #pragma warning disable 649 // Variable '...' is never assigned to, and will always have its default value 'null'
        [SerializeField] public int id;
        [SerializeField] public string prefabPath;
        #pragma warning restore 649 // Variable '...' is never assigned to, and will always have its default value 'null'
    }

    private void Start()
    {
        if (hubTransform == null)
        {
            return;
        }

        List<HubArea> areas = null;
        List<RectTransform> lockedAreas;
        LoadMap(out areas, out lockedAreas);        
        StartCoroutine(DelayedInitialize(areas, lockedAreas));
    }

    private IEnumerator DelayedInitialize(List<HubArea> areas, List<RectTransform> lockedAreas)
    {
        //Небольшая задержка перед вычисление размерности области Scroll
        yield return new WaitForSeconds(0.1f);

        // Order matters: tiles must be placed before their bounds are measured, and the content
        // must be resized before its scroll position is clamped.
        InitializeMap(areas, lockedAreas);
        Rect rect = ComputeMapRect(areas);
        SetRect(rect);

        ClampScrollRect();
    }

    private void LoadMap(out List<HubArea> areas, out List<RectTransform> lockedAreas)
    {
        areas       = new List<HubArea>();
        lockedAreas = new List<RectTransform>();

        if (hubTransform == null)
        {
            return;
        }

        System.Collections.Generic.HashSet<int> areaIDs = new System.Collections.Generic.HashSet<int>();

        int len      = 1;
        int count    = 1;
        int step     = 0;
        int areasNum = SingletonBehaviour<AreaSystem>.Instance.Count;

        for (int i = 0; i < areasNum; ++i)
        {
            Area progressArea = SingletonBehaviour<AreaSystem>.Instance.GetByIndex(i);
            HubArea prefab    = Resources.Load<HubArea>(TEXTURES_PATH + progressArea.PrefabPath);

            if (prefab == null)
            {
                continue;
            }

            prefab = Instantiate(prefab);
            // Advanced once per instantiated area, so the counters end where InitializeMap's will;
            // prefabs that fail to load don't advance it.
            Magic(ref len, ref count, ref step);

            if(!areaIDs.Contains(prefab.Area.Id))
            {
                areaIDs.Add(prefab.Area.Id);
            }

            areas.Add(prefab);
        }

        for (int i = 0, length = comingSoonInfo.Length; i < length; ++i)
        {
            // Stops once count equals len - 1 after the last advance. From the start values, one
            // area leaves len 1 and count 0 and stops here; two leave len 2 and count 0 and allow
            // tiles; three leave len 2 and count 1 and stop.
            if (len - count == 1)
            {
                break; /// На случай лимитированного спавна
            }    

            if (areaIDs.Contains(comingSoonInfo[i].id))
            {
                continue;
            }    
                
            RectTransform prefab = Resources.Load<RectTransform>(TEXTURES_PATH + comingSoonInfo[i].prefabPath);
            if (prefab == null)
            {
                continue;
            }

            prefab = Instantiate(prefab);
            if (prefab == null)
            {
                continue;
            }

            lockedAreas.Add(prefab);
            lockedAreaIDs.Add(comingSoonInfo[i].id);
            Magic(ref len, ref count, ref step);
            areaIDs.Add(comingSoonInfo[i].id);
        }
    }

    /// <summary>
    /// Advances the spiral walk. step is the direction of the next tile as SetUpTransform reads it
    /// (0 down, 1 right, 2 up, 3 left), count is the number of tiles laid in the current run, and
    /// len is the run length. At the end of each run the direction turns, and every second turn
    /// lengthens the run, except the first. From len 1, count 1, step 0 the tiles go down, right,
    /// up, up, left, left, down, down, down, right, right, right.
    /// </summary>
    private static void Magic(ref int len, ref int count, ref int step)
    {
        if ((++count) >= len)
        {
            step = (step + 1) % 4;
            if (step % 2 == 0)
            {
                if (step != 0 || len != 1)
                {
                    ++len;
                }
            }
            count = 0;
        }
    }

    private void InitializeMap(List<HubArea> areas, List<RectTransform> lockedAreas)
    {
        if (hubTransform == null)
        {
            Debug.LogError("Unable to initialize map: hubTransform == null");
            return;
        }

        System.Collections.Generic.HashSet<int> areaIDs = new System.Collections.Generic.HashSet<int>();

        // Each tile is placed relative to the previous one, starting from the hub. It is
        // reparented under the hub's parent so all tiles share one space.
        RectTransform lastArea = hubTransform;

        int len   = 1;
        int count = 1;
        int step  = 0;

        for (int i = 0; i < areas.Count; ++i)
        {
            HubArea area = areas[i];
            RectTransform areaRectTransform = area.transform as RectTransform;

            areaRectTransform.SetParent(lastArea.parent, false);
            SetUpTransform(lastArea, step, areaRectTransform);
            Magic(ref len, ref count, ref step);

            lastArea = areaRectTransform;

            if (!areaIDs.Contains(area.Area.Id))
            {
                areaIDs.Add(area.Area.Id);
            }

            area.Initialize(transform, cloudsParent);
        }

        for (int i = 0; i < lockedAreas.Count; ++i)
        {
            // Same stop test as in LoadMap, on counters that advanced identically through the real
            // areas.
            if (len - count == 1)
            {
                break;
            }

            if (areaIDs.Contains(lockedAreaIDs[i]))
            {
                continue;
            }

            RectTransform area = lockedAreas[i];
            area.SetParent(lastArea.parent, false);
            SetUpTransform(lastArea, step, area);
            Magic(ref len, ref count, ref step);
            lastArea = area;
            areaIDs.Add(lockedAreaIDs[i]);
        }
    }

    private void SetUpTransform(RectTransform lastArea, int step, RectTransform rectTransform)
    {
        rectTransform.localScale = NormalizeScale(rectTransform.localScale);
        switch (step)
        {
            case 0: SetPosY(rectTransform, lastArea, -1f); break;
            case 1: SetPosX(rectTransform, lastArea,  1f); break;
            case 2: SetPosY(rectTransform, lastArea,  1f); break;
            case 3: SetPosX(rectTransform, lastArea, -1f); break;
        }
    }

    /// <summary>
    /// Puts the tile beside the previous one. The offset is half of both widths, each trimmed by 2
    /// rect units and scaled by 0.01 for the world position. For widths 202 and 402 the offset is
    /// (200 + 400) * 0.01 * 0.5 = 3 units toward sign. The tile keeps its own z.
    /// </summary>
    private void SetPosX(RectTransform transform, RectTransform other, float sign)
    {
        Rect rectA = transform.rect;
        Rect rectB = other.rect;

        rectA.width -= 2f;
        rectB.width -= 2f;

        rectA.width *= 0.01f;
        rectB.width *= 0.01f;

        Vector3 position = other.transform.position;
        position.z = transform.position.z;
        transform.position = position + new Vector3(sign * (rectB.width + rectA.width) * 0.5f, 0f, 0f);
    }

    /// <summary>
    /// Vertical counterpart of SetPosX using heights; here z is taken from the previous tile as
    /// well.
    /// </summary>
    private void SetPosY(RectTransform transform, RectTransform other, float sign)
    {
        Rect rectA = transform.rect;
        Rect rectB = other.rect;

        rectA.height -= 2f;
        rectB.height -= 2f;

        rectA.height *= 0.01f;
        rectB.height *= 0.01f;

        transform.position = other.transform.position + new Vector3(0f, sign * (rectB.height + rectA.height) * 0.5f, 0f);
    }

    /// <summary>
    /// Keeps only the sign of x and y and zeroes z, so (0.8, -1.2, 1) becomes (1, -1, 0).
    /// </summary>
    private Vector3 NormalizeScale(Vector3 scale)
    {
        return new Vector3(scale.x > 0f ? 1f : -1f, scale.y > 0f ? 1f : -1f, 0f);
    }

    /// <summary>
    /// Grows the hub's own rect to cover each real area's rect offset by its local position. An
    /// area rect (-50, -50, 100, 100) at local (300, 0) spans x 250..350, which pushes xMax to at
    /// least 350.
    /// </summary>
    private Rect ComputeMapRect(List<HubArea> areas)
    {
        if (hubTransform == null)
        {
            return new Rect(0f, 0f, 0f, 0f);
        }

        Rect rect = hubTransform.rect;

        foreach (HubArea area in areas)
        {
            if (area == null || area.Area == null)
            {
                continue;
            }

            RectTransform rectTransform = area.transform as RectTransform;
            if (rectTransform == null)
            {
                continue;
            }

            Rect areaRect = rectTransform.rect;
            Vector3 areaPosition = rectTransform.localPosition;

            areaRect.position += new Vector2(areaPosition.x, areaPosition.y);

            if (rect.xMax < areaRect.xMax)
            {
                rect.xMax = areaRect.xMax;
            }

            if (rect.yMax < areaRect.yMax)
            {
                rect.yMax = areaRect.yMax;
            }

            if (rect.xMin > areaRect.xMin)
            {
                rect.xMin = areaRect.xMin;
            }

            if (rect.yMin > areaRect.yMin)
            {
                rect.yMin = areaRect.yMin;
            }
        }

        return rect;
    }

    /// <summary>
    /// Sizes this RectTransform to the bounds. It then moves the children by minus the rect center
    /// and itself by plus the center, both scaled by 0.01. The children end where they were in
    /// world space. For a center of (300, -100) the children move (-3, 1) and this object moves (3,
    /// -1).
    /// </summary>
    private void SetRect(Rect rect)
    {
        var transform = this.transform as RectTransform;

        transform.sizeDelta = rect.size;
        transform.localPosition = Vector3.zero;
        foreach (var t in this.transform)
        {
            (t as Transform).Translate(-rect.center.x * 0.01f, -rect.center.y * 0.01f, 0f);
        }

        transform.Translate(rect.center.x * 0.01f, rect.center.y * 0.01f, 0f);
    }

    /// <summary>
    /// After the resize the normalized position can fall outside 0..1, so it is clamped back into
    /// that range.
    /// </summary>
    private void ClampScrollRect()
    {
        if (scrollRect != null)
        {
            Vector2 normalized = scrollRect.normalizedPosition;
            normalized.x = Mathf.Clamp01(normalized.x);
            normalized.y = Mathf.Clamp01(normalized.y);
            scrollRect.normalizedPosition = normalized;
        }
    }
}
