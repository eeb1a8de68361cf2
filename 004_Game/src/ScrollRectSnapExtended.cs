/*
 * Extends the snapping scroll so that a long press on a child item lifts a copy of it out and lets
 * the user drag it. Pointer down records the item under the finger and arms the hold timer. Update
 * waits until the hold passes dragClickTime, clones the item under the pointer onto its Canvas,
 * and moves and scales the clone each frame while raising the drag events. Pointer up raises the
 * drag-end event and destroys the clone, and a short press raises a click instead. When a parent
 * scroll is set, every pointer event goes to it and none of the local handling runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent (typeof (ScrollRect))]
public class ScrollRectSnapExtended : ScrollRectSnap, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// True only from a pointer down on an item that CanDragItem allows until pointer up, or until
    /// a drag begins before any item is picked.
    /// </summary>
    private bool isClicked;

    private float clickStartTime;
    /// <summary>
    /// Seconds held so far. Update only grows it while isClicked, and pointer down resets it, so
    /// click handling reads the last value measured.
    /// </summary>
    private float clickTime;

    /// <summary>
    /// Searched in list order by ItemByPointerData, and the first hit wins. It only changes when
    /// UpdateChildContent runs.
    /// </summary>
    private List<ScrollRectSnapExtendedClonableObject> items = new List<ScrollRectSnapExtendedClonableObject>();
    /// <summary>
    /// Only used to run the CanDragItem check when the press starts. The dragged item is chosen
    /// again later, from where the pointer is at that time.
    /// </summary>
    private RectTransform startSelectedItem;
    private RectTransform currentSelectedItem;

    private Vector2 screenPointer = Vector2.zero;

    private RectTransform draggedClone;
    private Vector3 draggedClonePointerOffset = Vector3.zero;

    /// <summary>
    /// Hold time in seconds before a press becomes an item drag. It is also the longest press that
    /// still counts as a click, so 0.3 means a 0.2 s tap clicks and a 0.5 s hold drags.
    /// </summary>
    [SerializeField]
    private float dragClickTime = 0.3f;
    [SerializeField]
    private float dragItemScale = 1.25f;
    /// <summary>
    /// Lerp factor applied per frame, not scaled by time. Going from 1 toward 1.25, the scale
    /// becomes 1.1 after the first frame and 1.16 after the second.
    /// </summary>
    [SerializeField]
    private float dragItemScaleSpeed = 0.4f;

    /// <summary>
    /// Parameters: Current object, source object which had being clicked 
    /// </summary>
    public event Action<RectTransform, RectTransform> OnItemClicked;
    /// <summary>
    /// Parameters: Current object, source object which had being clicked 
    /// </summary>
    public event Action<RectTransform, RectTransform> OnItemDragStart;
    /// <summary>
    /// Parameters: Current object, source object which had being clicked 
    /// </summary>
    public event Action<RectTransform, RectTransform> OnItemDrag;
    /// <summary>
    /// Parameters: Current object, source object which had being clicked 
    /// </summary>
    public event Action<RectTransform, RectTransform> OnItemDragEnd;
    /// <summary>
    /// Parameters: Target RectTransform
    /// </summary>
    public event Func<RectTransform, bool> CanDragItem;

    public RectTransform ContentRoot { get; private set; }

    public void UpdateChildContent()
    {
        // Only active clonable components under the content are found. Call this again after
        // adding or removing items. InitializePages already calls it, so SetPages and UpdatePages
        // refresh it too.
        items = new List<ScrollRectSnapExtendedClonableObject>(scroll.content.GetComponentsInChildren<ScrollRectSnapExtendedClonableObject>());
    }

    protected override void Awake ()
	{
        base.Awake();
        // Has to come after base.Awake, which assigns scroll.
        ContentRoot = scroll.content;
    }

    protected override void Start ()
	{
        base.Start();
	}

    protected override void InitializePages() 
	{
        base.InitializePages();
        UpdateChildContent();
	}

    protected override void Update() 
	{
        base.Update();

        // Applying the pagination flags every frame also turns scrolling back on after an item
        // drag switched it off below.
        scroll.horizontal = horizontalPagination;
        scroll.vertical = verticalPagination;

        if (isClicked)
        {
            var firstTime = false;
            clickTime = Time.time - clickStartTime;
            // An item is picked once, after the hold passes dragClickTime, using the latest
            // pointer position. If nothing is under it, the search repeats on later frames.
            if (currentSelectedItem == null && clickTime > dragClickTime)
            {
                // Need to find selected item. Might be click or drag

                var itemRect = ItemByPointerData(screenPointer);

                currentSelectedItem = itemRect;

                if (currentSelectedItem != null)
                {
                    draggedClone = Instantiate(currentSelectedItem);
                    // The clone is reparented to the nearest Canvas above the original, so it is
                    // no longer inside the scrolled content.
                    draggedClone.SetParent(currentSelectedItem.gameObject.GetComponentInParent<Canvas>().transform, false);

                    var draggedCloneItem = draggedClone.GetComponentInChildren<ScrollRectSnapExtendedClonableObject>();
                    var currentSelectedItemComponent = currentSelectedItem.GetComponentInChildren<ScrollRectSnapExtendedClonableObject>();
                    if (draggedCloneItem != null && currentSelectedItemComponent != null)
                        draggedCloneItem.CopyValuesFromOriginal(currentSelectedItemComponent);

                    // Marks the frame the clone was made, so the grab offset is measured only
                    // once.
                    firstTime = true;

                    InvokeItemEvent(OnItemDragStart, draggedClone, currentSelectedItem);
                }
            }

            if (currentSelectedItem != null)
            {
                scroll.horizontal = false;
                scroll.vertical = false;

                if (draggedClone != null)
                {
                    var worldPoint = Camera.main.ScreenToWorldPoint(screenPointer);
                    worldPoint.z = 0;

                    if (firstTime)
                    {
                        // Keeps the clone's position relative to the finger. With the item at
                        // (2,1) and the pointer at (2.5,1), the offset is (-0.5,0), so the clone
                        // starts exactly over the item.
                        draggedClonePointerOffset = currentSelectedItem.position - worldPoint;
                        draggedClonePointerOffset.z = 0;
                    }

                    draggedClone.position = worldPoint + draggedClonePointerOffset;
                    draggedClone.localScale = Vector3.Lerp(draggedClone.localScale, new Vector3(dragItemScale, dragItemScale, 1), dragItemScaleSpeed);

                    InvokeItemEvent(OnItemDrag, draggedClone, currentSelectedItem);
                }
            }
        }
	}

    /// <summary>
    /// Reached only when no parent scroll takes the drag. A swipe made before any item is picked
    /// restarts the hold timer and clears isClicked, so the pages scroll instead of an item lifting
    /// out.
    /// </summary>
    protected override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        screenPointer = eventData.position;

        if (currentSelectedItem == null)
        {
            clickStartTime = Time.time;
            isClicked = false;
        }
    }

    /// <summary>
    /// The item events have no default handler, so they may be null.
    /// </summary>
    void InvokeItemEvent(Action<RectTransform, RectTransform> e, RectTransform data, RectTransform additionalData)
	{
		if (e != null){
			e(data, additionalData);
		}
	}

	/// <summary>
	/// Tests each item's screen rectangle against the pointer using Camera.main. Returns null when
	/// no item contains the point.
	/// </summary>
	RectTransform ItemByPointerData(Vector2 pointer)
	{
		foreach(var item in items)
		{
            if (RectTransformUtility.RectangleContainsScreenPoint(item.RectTransform, pointer, Camera.main)) {
                return item.RectTransform;
            }
        }

		return null;
	}

    #region IPointerClickHandler implementation
    void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
    {
        if(SendEventToParentScroll<IPointerClickHandler>((parent, scroll) => {
            parent.OnPointerClick(eventData);
        }))
            return;
        
        // Skips the click when the press turned into a drag or was held longer than dragClickTime.
        // For example, a 0.5 s hold gives clickTime 0.5, which is above 0.3, so no click is
        // raised.
        if(eventData.dragging || clickTime > dragClickTime)
            return;

        var itemRect = ItemByPointerData(eventData.position);
        if (itemRect != null) {
            // A click has no clone, so the item is passed as both arguments.
            InvokeItemEvent(OnItemClicked, itemRect, itemRect);
        }
    }
    #endregion

    #region IPointerDownHandler implementation
    void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
    {
        if(SendEventToParentScroll<IPointerDownHandler>((parent, scroll) => {
            parent.OnPointerDown(eventData);
        }))
            return;
        
        currentSelectedItem = null;
        startSelectedItem = ItemByPointerData(eventData.position);
        clickTime = 0;
        clickStartTime = Time.time;
        screenPointer = eventData.position;

        // A press on empty space never arms the hold, so it cannot start an item drag.
        if (startSelectedItem == null)
            return;

        // With several subscribers, only the last one's return value decides.
        if (CanDragItem != null && !CanDragItem(startSelectedItem))
            return;

        isClicked = true;
    }
    #endregion

    #region IPointerUpHandler implementation
    void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
    {
        if(SendEventToParentScroll<IPointerUpHandler>((parent, scroll) => {
            parent.OnPointerUp(eventData);
        }))
            return;
        
        // during clone destroying target becomes null
        var target = currentSelectedItem;
        // When a clone exists, the end event gets the clone as its first argument, because the
        // clone is destroyed right after.
        if (draggedClone != null)
        {
            target = draggedClone;
        }
        // The end event fires only if an item was actually picked during this press, and it fires
        // before the clone is destroyed.
        if (isClicked && currentSelectedItem != null)
        {
            InvokeItemEvent(OnItemDragEnd, target, currentSelectedItem);
        }

        if (draggedClone != null)
        {
            Destroy(draggedClone.gameObject);
            draggedClone = null;
        }

        // Resetting here keeps Update from picking an item again until the next pointer down.
        isClicked = false;
        clickStartTime = Time.time;
        currentSelectedItem = null;
    }
    #endregion
}

/// <summary>
/// Items must derive from this to be found by UpdateChildContent and hit-tested.
/// </summary>
public abstract class ScrollRectSnapExtendedClonableObject : MonoBehaviour
{
    private RectTransform cachedRectTransform;
    /// <summary>
    /// Cached on first access. The as-cast gives null when the object has no RectTransform.
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            if (cachedRectTransform == null)
                cachedRectTransform = transform as RectTransform;
            return cachedRectTransform;
        }
    }

    /// <summary>
    /// Called on the clone with the pressed original, so each subclass can carry over its own
    /// state.
    /// </summary>
    public abstract void CopyValuesFromOriginal(ScrollRectSnapExtendedClonableObject original);
}
