using UnityEngine;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent (typeof (ScrollRect))]
public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IInitializePotentialDragHandler
{
    [SerializeField]
    private Image[] pagesDots;
    [SerializeField]
    private Sprite activePageSprite;
    [SerializeField]
    private Sprite passivePageSprite;


    /// <summary>
    /// Set the number of screens/panels/pages here. If you are going to edit
    /// from the inspector, the pages are meant to be side by side. If you want
    /// to change this during runtime you will need to call SetPages to align it correctly
    /// </summary>
    [SerializeField]
	protected int screens = 1;

	/// <summary>
	/// The scroll will paginate vertically and/or horizontally.
	/// </summary>
	[SerializeField]
	protected bool horizontalPagination = true;
	[SerializeField]
	protected bool verticalPagination = true;

    /// <summary>
    /// The speed when the elastic scroll is transitioning into position
    /// </summary>
    [SerializeField]
	protected float snapSpeed = 10;

    /// <summary>
    /// The magnitude of the scroll speed before inertia is cutoff. Lower numbers make the
    /// cutoff arrive faster. Higher numbers make the cutoff come slower and allow the user
    /// to scroll multiple pages at once, reaching the bounds of each page with extreme flicking.
    /// </summary>
    [SerializeField]
	protected float inertiaCutoffMagnitude = 800;


	/// <summary>
	/// Raised when the active page changes: old page, new page
	/// </summary>
	public event Action<int, int> OnPageChanged = delegate { };
	
	//protected
	protected float[] points;
	protected float stepSize;
	protected int target;
	protected ScrollRect scroll;

	protected bool lerpH;	
	protected float targetH;


	protected bool lerpV;	
	protected float targetV;

    protected bool dragInit = true;
	protected int dragStartNearest;


    private ScrollRectSnapExtended parentScrollRect;



    /// <summary>
    /// The active page that the ScrollRect will snap to.
    /// An external script can set this index if it wants
    /// to control the paging of the ScrollRect
    /// </summary>
    public int ActivePage {
        get {
            return target;
        }
        set {
            if (!horizontalPagination && !verticalPagination) {
                return;
            }

            var oldValue = target;
            target = value;

            if (points == null || points.Length < 1) {
                return;
            }

            if (target >= points.Length) {
                target = points.Length - 1;
            }

            if (target < 0) {
                target = 0;
            }

            if (target == dragStartNearest) {
                if (scroll.velocity.sqrMagnitude > inertiaCutoffMagnitude * inertiaCutoffMagnitude) {
                    if (scroll.velocity.x < 0) {
                        target = dragStartNearest + 1;
                    } else if (scroll.velocity.x > 1) {
                        target = dragStartNearest - 1;
                    }
                    target = Mathf.Clamp(target, 0, points.Length - 1);
                }
            }
            dragStartNearest = target;

            if (horizontalPagination && scroll.horizontalNormalizedPosition > -0.001f && scroll.horizontalNormalizedPosition < 1.001f) {
                targetH = points[target];
                lerpH = true;
            }

            if (verticalPagination && scroll.verticalNormalizedPosition > -0.001f && scroll.verticalNormalizedPosition < 1.001f) {
                targetV = points[target];
                lerpV = true;
            }

            dragInit = true;
            SetActivePage(target);

            if (OnPageChanged != null) {
                OnPageChanged(oldValue, target);
            }
        }
    }

    /// <summary>
    /// The total amount of pages in the carousel
    /// </summary>
    public int TotalPages { get; private set; }

    /// <summary>
    /// Is horizontal page movement enabled
    /// </summary>
    public bool HorizontalPagination {
        get {
            return horizontalPagination;
        }
        set {
            horizontalPagination = value;
        }
    }

    /// <summary>
    /// Is vertical page movement enabled
    /// </summary>
    public bool VerticalPagination {
        get {
            return verticalPagination;
        }
        set {
            verticalPagination = value;
        }
    }

    public bool IsNowMovingHorizontal {
        get {
            return Mathf.Abs(scroll.horizontalNormalizedPosition - targetH) > 0.0001f;
        }
    }

    public bool IsNowMovingVertical {
        get {
            return Mathf.Abs(scroll.verticalNormalizedPosition - targetV) > 0.0001f;
        }
    }
	
	/// <summary>
	/// Recalculate the pages if the content size has changed
	/// </summary>
	public virtual void UpdatePages(int pagesCount, Image[] dots)
    {
        pagesDots = dots;
        SetPages (pagesCount);
	}
	
	public virtual void SetPages (int pagesCount)
	{
		screens = pagesCount;
		InitializePages ();
    }

    public void ForcedStop()
    {
        scroll.horizontalNormalizedPosition = targetH;
        scroll.verticalNormalizedPosition = targetV;
    }

    public void SetParentScrollRect(ScrollRectSnapExtended parentScroll)
    {
        parentScrollRect = parentScroll;
    }
	
	protected virtual void Awake ()
	{
		scroll = GetComponent<ScrollRect>();
		scroll.inertia = true;
	}
	
	protected virtual void Start ()
	{
		InitializePages ();
	}
	
	protected virtual void InitializePages ()
	{
		if (screens > 0) {
			points = new float[screens];
			stepSize = screens > 1 ? 1f / (screens-1f) : 0f;
			for (int i = 0; i < points.Length; i++) {
				points [i] = i * stepSize;
			}
		} else {
			points = new float[] { 0f };
		}

		ActivePage = 0;		
		
		TotalPages = screens;

        SetActivePage(ActivePage);
	}
	
	protected virtual void Update ()
	{
		if(lerpH == true)
        {
            scroll.horizontalNormalizedPosition = Mathf.Lerp(scroll.horizontalNormalizedPosition, targetH, snapSpeed * Time.deltaTime);
			if (UnityEngine.Mathf.Approximately(scroll.horizontalNormalizedPosition, targetH)) { lerpH = false; }
		}
		
		if(lerpV == true)
        {
            scroll.verticalNormalizedPosition = Mathf.Lerp(scroll.verticalNormalizedPosition, targetV, snapSpeed * Time.deltaTime);
			if (UnityEngine.Mathf.Approximately(scroll.verticalNormalizedPosition, targetV)) { lerpV = false; }
		}
	}
	

	protected virtual void OnDrag (PointerEventData eventData)
	{
        if (dragInit) {
            dragStartNearest = FindNearest(scroll.horizontalNormalizedPosition, points);
            dragInit = false;
        }

        lerpH = false;
		lerpV = false;
	}

    protected virtual void OnDragEnd (PointerEventData eventData)
	{
        ActivePage = FindNearest(scroll.horizontalNormalizedPosition, points);
        SetActivePage(ActivePage);
    }

    protected virtual void SetActivePage (int page)
    {
        if (pagesDots == null)
            return;
        
        foreach (var dot in pagesDots) {
            dot.sprite = passivePageSprite;
        }

        if (pagesDots.Length > page) {
            pagesDots[page].sprite = activePageSprite;
        }
    }

    private int FindNearest (float f, float[] array)
	{
		float distance = UnityEngine.Mathf.Infinity;
		int output = 0;
		for (int index = 0; index < array.Length; index++) {	
			if (Mathf.Abs(array [index] - f) < distance) {								
				distance = Mathf.Abs(array[index] - f);
				output = index;				
			}
		}
		return output;
	}

    protected bool SendEventToParentScroll<Interface>(Action<Interface, ScrollRect> eventDelegate) where Interface : class
    {
        if (parentScrollRect != null && parentScrollRect.scroll != null)
        {
            var handler = parentScrollRect as Interface;
            if (handler != null)
            {
                eventDelegate(handler, parentScrollRect.scroll);
                return true;
            }
        }
        return false;
    }

    #region IDragHandler implementation

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (SendEventToParentScroll<IDragHandler>((parent, scroll) => {
            parent.OnDrag(eventData);
            scroll.OnDrag(eventData);
        }))
            return;
        OnDrag(eventData);
    }

    #endregion

    #region IEndDragHandler implementation

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (SendEventToParentScroll<IEndDragHandler>((parent, scroll) => {
            parent.OnEndDrag(eventData);
            scroll.OnEndDrag(eventData);
        }))
            return;
        OnDragEnd(eventData);
    }

    #endregion

    #region IScrollHandler implementation
    void IScrollHandler.OnScroll(PointerEventData eventData)
    {
        SendEventToParentScroll<IScrollHandler>((parent, scroll) => {
            scroll.OnScroll(eventData);
        });
    }

    #endregion

    #region IBeginDragHandler implementation
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        SendEventToParentScroll<IBeginDragHandler>((parent, scroll) => {
            scroll.OnBeginDrag(eventData);
        });
    }
    #endregion

    #region IInitializePotentialDragHandler implementation
    void IInitializePotentialDragHandler.OnInitializePotentialDrag(PointerEventData eventData)
    {
        SendEventToParentScroll<IInitializePotentialDragHandler>((parent, scroll) => {
            scroll.OnInitializePotentialDrag(eventData);
        });
    }
    #endregion
}
