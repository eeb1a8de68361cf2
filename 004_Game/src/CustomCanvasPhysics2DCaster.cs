/*
 * Gives the EventSystem hits on 2D colliders under the pointer, ordered by scene hierarchy rather
 * than by distance. Raycast does a point query at the camera ray's origin and appends one result
 * per collider, with sorting data from the nearest SpriteRenderer. It then sorts and renumbers the
 * whole list. A static list of live casters leaves only the newest one enabled: each Awake
 * disables the previous last caster, and each OnDestroy re-enables whichever caster is last after
 * removal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomCanvasPhysics2DCaster : BaseRaycaster
{
    const int NO_EVENT_MASK_SET = -1;

    /// <summary>
    /// Shared by every instance in Awake order. Its last node is the caster that stays enabled.
    /// </summary>
    static LinkedList<CustomCanvasPhysics2DCaster> activeCastersQueue = new LinkedList<CustomCanvasPhysics2DCaster>();

    [SerializeField] private Camera castCamera;

    [SerializeField] private LayerMask castMask;

    /// <summary>
    /// Camera used to cast rays into the scene.
    /// </summary>
    public Camera CastCamera { get { return castCamera; } set { castCamera = value; } }

    /// <summary>
    /// Event mask used to determine which objects will receive events.
    /// </summary>
    public LayerMask CastMask { get { return castMask; } set { castMask = value; } }

    /// <summary>
    /// Returns the camera that the Raycaster is rendering for.
    /// </summary>
    public override Camera eventCamera { get { return castCamera; } }

    /// <summary>
    /// Returns the layer mask used for event calculations.
    /// </summary>
    public int EventMask
    {
        // Only layers that the camera renders and that CastMask selects receive events. Without a
        // camera it reports -1, meaning every layer.
        get { return (eventCamera != null) ? eventCamera.cullingMask & CastMask : NO_EVENT_MASK_SET; }
    }

    /// <summary>
    /// Raycast into the scene using this canvas's event camera and event mask.
    /// </summary>
    /// <param name="eventData">Current pointer data for input</param>
    /// <param name="resultAppendList">List of hit objects to append new results to.</param>
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        if (eventCamera == null)
            return;

        float distanceToClipPlane = eventCamera.farClipPlane - eventCamera.nearClipPlane;

        Ray ray = eventCamera.ScreenPointToRay(eventData.position);

        // A zero direction makes this a point test at the ray origin's x and y. It returns every
        // collider on the mask that overlaps that point.
        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, Vector2.zero, distanceToClipPlane, EventMask);
        if (hits.Length == 0)
            return;

        eventData.worldPosition = hits[0].point;
        eventData.worldNormal = hits[0].normal;

        for (int i = 0, imax = hits.Length; i < imax; i++)
        {
            int layer;
            int order;
            GetSorting(hits[i].transform, out layer, out order);

            // The sorting layer and order are stored on the result, but the sort below ranks by
            // hierarchy alone.
            RaycastResult result = new RaycastResult
            {
                gameObject = hits[i].collider.gameObject,
                module = this,
                distance = hits[i].distance,
                index = 0,
                sortingLayer = layer,
                sortingOrder = order
            };
            resultAppendList.Add(result);
        }

        // Sorts the whole list, including results appended before this call. tx belongs to y and
        // ty to x, so a descendant ranks before its ancestor. Otherwise the branch with the higher
        // sibling index under the lowest common ancestor ranks first. Example: x under sibling 0
        // and y under sibling 2 gives 2 - 0, so y sorts before x.
        resultAppendList.Sort((RaycastResult x, RaycastResult y) =>
                              {
                                  Transform tx = y.gameObject.transform;
                                  Transform ty = x.gameObject.transform;
                                  if (tx == ty)
                                      return 0;

                                  if (ty.IsChildOf(tx))
                                      return -1;
                                  if (tx.IsChildOf(ty))
                                      return 1;

                                  List<Transform> aParents = GetParents(tx);
                                  List<Transform> bParents = GetParents(ty);

                                  // Index 0 is tx itself, which cannot contain ty here, so the
                                  // first match has i of at least 1. aParents[i - 1] is then y's
                                  // branch directly under the common ancestor, and bParents[index]
                                  // is x's branch.
                                  for (int i = 0; i < aParents.Count; i++)
                                  {
                                      if (ty.IsChildOf(aParents[i]))
                                      {
                                          int index = bParents.IndexOf(aParents[i]) - 1;

                                          return aParents[i - 1].GetSiblingIndex() - bParents[index].GetSiblingIndex();
                                      }
                                  }

                                  // With no shared ancestor the objects sit under separate roots,
                                  // so the roots' sibling indices decide the order.
                                  return aParents[aParents.Count - 1].GetSiblingIndex() - bParents[bParents.Count - 1].GetSiblingIndex();
                              });

        // RaycastResult is a struct, so each entry is copied, given its sorted position and
        // written back.
        for (int i = 0, offset = resultAppendList.Count; i < offset; i++)
        {
            RaycastResult rastResult = resultAppendList[i];
            rastResult.index = i;
            resultAppendList[i] = rastResult;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (castCamera == null)
        {
            castCamera = Camera.main;
        }

        // Only the current last caster is disabled here. Earlier casters were disabled when their
        // successors awoke.
        if (activeCastersQueue.Count > 0)
        {
            activeCastersQueue.Last.Value.enabled = false;
            Debug.LogF("[CustomCanvasPhysics2DCaster]: {0} set {1}.enabled = false", gameObject.name, activeCastersQueue.Last.Value.gameObject.name);
        }
        activeCastersQueue.AddLast(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // After removal the new last caster is enabled again, which restores the caster that was
        // active before this one.
        activeCastersQueue.Remove(this);

        if (activeCastersQueue.Count > 0)
        {
            activeCastersQueue.Last.Value.enabled = true;
            Debug.LogF("[CustomCanvasPhysics2DCaster]: {0} set {1}.enabled = true", gameObject.name, activeCastersQueue.Last.Value.gameObject.name);
        }
    }

    /// <summary>
    /// Returns t first, then each parent up to the root.
    /// </summary>
    List<Transform> GetParents(Transform t)
    {
        List<Transform> list = new List<Transform>();

        list.Add(t);
        while (t.parent != null)
        {
            list.Add(t = t.parent);
        }

        return list;
    }

    /// <summary>
    /// Walks up from the hit object to the first SpriteRenderer. If none is found on the chain,
    /// layer and order default to 0.
    /// </summary>
    void GetSorting(Transform transform, out int layer, out int order)
    {
        SpriteRenderer renderer = transform.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            layer = renderer.sortingLayerID;
            order = renderer.sortingOrder;
        }
        else if (transform.parent != null)
        {
            GetSorting(transform.parent, out layer, out order);
        }
        else
        {
            layer = 0;
            order = 0;
        }
    }
}
