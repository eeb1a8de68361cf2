/*
 * Turns EventSystem pointer and drag callbacks on this UI object into C# events, so other code can
 * react to clicks, presses and drags without implementing the handler interfaces. The interfaces
 * are implemented explicitly, so the event names don't clash with the interface methods, and each
 * callback forwards the original PointerEventData.
 */
using System;
using UnityEngine.EventSystems;

public class UIEventsListener : UIBehaviour, IPointerClickHandler,
	IBeginDragHandler,
	IDragHandler,
	IEndDragHandler,
	IPointerDownHandler,
	IPointerUpHandler
{
	public event Action<PointerEventData> OnDragBegin;
	public event Action<PointerEventData> OnDrag;
	public event Action<PointerEventData> OnDragEnd;

	public event Action<PointerEventData> OnPointerDown;
	public event Action<PointerEventData> OnPointerUp;
	public event Action<PointerEventData> OnPointerClick;

	/// <summary>
	/// Skips the call when nothing is subscribed, since invoking a null delegate throws.
	/// </summary>
	private void InvokePointerEvent (Action<PointerEventData> e, PointerEventData data)
	{
		if (e != null)
			e(data);
	}

	void IBeginDragHandler.OnBeginDrag (PointerEventData eventData)
	{
		InvokePointerEvent(OnDragBegin, eventData);
	}

	void IDragHandler.OnDrag (PointerEventData eventData)
	{
		InvokePointerEvent(OnDrag, eventData);
	}

	void IEndDragHandler.OnEndDrag (PointerEventData eventData)
	{
		InvokePointerEvent(OnDragEnd, eventData);
	}

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		InvokePointerEvent(OnPointerClick, eventData);
	}

	void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
	{
		InvokePointerEvent(OnPointerDown, eventData);
	}

	void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
	{
		InvokePointerEvent(OnPointerUp, eventData);
	}
}
