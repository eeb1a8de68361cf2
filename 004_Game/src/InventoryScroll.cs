/*
 * Horizontal paged scroller that snaps its content to whole pages and draws up to five page dots.
 * While a drag is active, OnDrag moves the content directly. On release, OnEndDrag picks the next
 * or previous page from the drag direction and sets a target offset and a fling velocity. Each
 * frame, Update refreshes the dots and, when not dragging, eases the content toward that target.
 * The drag flag, target, lastIndex and velocity are shared between the drag handlers and Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class InventoryScroll : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	[SerializeField]
	private HorizontalLayoutGroup layout;

	[SerializeField]
	private float moveTime = 0.15f;
	[SerializeField]
	private float elasticity = 10f;
	[SerializeField]
	private float maxVelocity = 6000f;
	[SerializeField]
	private Sprite activePointSprite;
	[SerializeField]
	private Sprite inactivePointSprite;
	[SerializeField]
	private Transform pointsGroupTransform;
	[SerializeField]
	private GameObject pointPrefab;
	[SerializeField]
	private GameObject actualContent;
	private ScrollRect scroll;

	/// <summary>
	/// Pointer position in this rect's local space at the last drag event; OnDrag applies only the
	/// movement since then and overwrites it, so movement is never applied twice.
	/// </summary>
	private Vector2 lastPressPosition = Vector2.zero;
	private bool drag;
	private float velocity;
	/// <summary>
	/// Positive offset of the snapped page; the content comes to rest at local x equal to minus
	/// this value.
	/// </summary>
	private float target;
	/// <summary>
	/// Page the scroller is snapping to, set on drag start, on release or by SelectedIndex.
	/// </summary>
	private int lastIndex;

	private List<Image> scrollPoints = new List<Image>();

	/// <summary>
	/// There are never more dots than this; pages past the fifth all light the last dot.
	/// </summary>
	private const int MAX_SCROLL_POINTS_COUNT = 5;

	public int CurrentIndex
	{
		get
		{
			float step;
			return GetCurrentIndex(out step);
		}
	}

	public int SelectedIndex
	{
		get
		{
			// During a drag this is the page nearest the current content position; otherwise it is
			// the page being snapped to.
			return drag ? CurrentIndex : lastIndex;
		}

		set
		{
			// The index is clamped to the existing pages, and the drag is cancelled, so
			// UpdateScrolling starts moving toward the new page on the next frame.
			target = GetPositionOfIndex(lastIndex = ClampIndex(value));
			drag = false;
		}
	}

	public int Count
	{
		get
		{
			return scroll.content.childCount;
		}
	}

	private float Width
	{
		get
		{
			// Adding one spacing makes every child plus one gap an equal page; for example, a 900
			// wide content with spacing 100 gives a width of 1000, which is 250 per page for four
			// children.
			return scroll.content.sizeDelta.x + layout.spacing;
		}
	}

	private float Step
	{
		get
		{
			return Width / Count;
		}
	}

	private void Awake()
	{
		scroll = GetComponent<ScrollRect>();
		// Starts on the first page regardless of where the content was placed in the scene.
		var position = scroll.content.localPosition;
		position.x = 0;
		scroll.content.localPosition = position;
	}

	private void UpdateScrollPoints()
	{
		// Counts the children of actualContent, not the scrolled content, and dots are only ever
		// added, never removed.
		var count = Mathf.Min(actualContent.transform.childCount, MAX_SCROLL_POINTS_COUNT);
		var activePointsCount = scrollPoints.Count;

		if (activePointsCount < count)
		{
			for (int i = 0; i < count - activePointsCount; ++i)
			{
				var scrollPoint = Instantiate(pointPrefab).GetComponent<Image>();
				scrollPoint.transform.SetParent(pointsGroupTransform, false);
				scrollPoints.Add(scrollPoint);
			}
		}

		for (int i = 0; i < scrollPoints.Count; ++i)
		{
			// With seven pages, page 6 lights dot 4, the last one.
			var currentActivePointIndex = Mathf.Min(CurrentIndex, MAX_SCROLL_POINTS_COUNT - 1);
			scrollPoints[i].sprite = i == currentActivePointIndex ? activePointSprite : inactivePointSprite;
		}
	}

	private void Update()
	{
		UpdateScrollPoints();
		UpdateScrolling();
	}

	private void UpdateScrolling()
	{
		if (drag)
		{
			return;
		}

		// Eases the velocity toward the maxVelocity cap instead of cutting it off at once, so a
		// hard fling slows down over a few frames.
		velocity = Mathf.Lerp(velocity, Mathf.Clamp(velocity, -maxVelocity, maxVelocity), Time.unscaledDeltaTime * elasticity);
		var current = scroll.content.localPosition;
		current.x += velocity * Time.unscaledDeltaTime;
		scroll.content.localPosition = current;
		// The desired velocity grows with the remaining distance from minus target to the current
		// x, scaled by moveTime over the frame time, and elasticity sets how quickly the velocity
		// is pulled toward it.
		velocity = Mathf.Lerp(velocity, (-target - current.x) / Time.unscaledDeltaTime * moveTime, Time.unscaledDeltaTime * elasticity);
	}

	#region IDragHandler implementation

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		// Ignores drag events when no drag is active, for example after SelectedIndex was set
		// during a drag.
		if (!drag)
		{
			return;
		}

		Vector2 point;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out point);

		var current = scroll.content.localPosition;
		current.x += point.x - lastPressPosition.x;
		scroll.content.localPosition = current;
		lastPressPosition = point;
	}

	#endregion

	#region IBeginDragHandler implementation

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out lastPressPosition);

		velocity = 0;
		drag = true;
		// Starts from the page nearest the current position, so the release moves at most one page
		// away from it.
		lastIndex = CurrentIndex;
	}

	#endregion

	#region IEndDragHandler implementation
	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		if (!drag)
		{
			return;
		}

		Vector2 currentPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out currentPoint);
		// The delta is taken against the last OnDrag point, so only the final drag step decides
		// the direction: moving left goes to the next page, moving right to the previous one, and
		// no movement snaps to the nearest page.
		var delta = currentPoint.x - lastPressPosition.x;
		if (delta < 0)
		{
			lastIndex = ClampIndex(lastIndex + 1);
		}
		else if (delta > 0)
		{
			lastIndex = ClampIndex(lastIndex - 1);
		}
		else
		{
			lastIndex = CurrentIndex;
		}

		// The last step's speed carries over as a fling that UpdateScrolling then bends toward the
		// target.
		velocity = delta / Time.unscaledDeltaTime;
		target = GetPositionOfIndex(lastIndex);
		drag = false;
	}

	#endregion

	private int GetCurrentIndex(out float step)
	{
		// Content x is minus the page offset, so the sign is flipped; with a step of 250 and x at
		// -480, -480 / 250 rounds to -2, giving page 2.
		return ClampIndex(-Mathf.RoundToInt(scroll.content.localPosition.x / (step = Step)));
	}

	private int ClampIndex(int index)
	{
		return Mathf.Clamp(index, 0, Count - 1);
	}

	private float GetPositionOfIndex(int index)
	{
		return index * Step;
	}
}
