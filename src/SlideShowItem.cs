/*
 * Turns UI pointer events on one item into callbacks. A pointer down records the matching
 * pressure-touch id, and while that id is held, each frame reports the pressure divided by its
 * maximum through onDeepTouch. A pointer up reports the release and clears the id, and every
 * pointer event is also passed to itemClicked when it is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using InControl;

public class SlideShowItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	/// <summary>
	/// -1 means no touch is tracked; Update reads pressure only while this is 0 or more.
	/// </summary>
	private int current3DTouchID = -1;
	public enum PointerEvent
	{
		DOWN,
		UP,
		ENTER,
		EXIT,
		CLICK,
		INFO
	}
	
	public delegate void OnDeepTouched(SlideShowItem sender, int pointerID, float ratio);
	public delegate void OnDeepTouchReleased(SlideShowItem sender, int pointerID);
	public delegate void OnItemClicked(SlideShowItem sender, PointerEvent evt, PointerEventData data);
	
	public OnItemClicked				itemClicked;
	
	public OnDeepTouched				onDeepTouch;
	
	public OnDeepTouchReleased			onDeepTouchReleased;
	
	// Update is called once per frame
	void Update ()
	{
		if (TouchPressureHelper.Instance.touchPressureSupported && current3DTouchID >= 0)
		{
			float normalized = TouchPressureHelper.Instance.getPressure (current3DTouchID) / TouchPressureHelper.Instance.getMaximumPossiblePressure (current3DTouchID);
			// onDeepTouch is called without a null check, so it must be assigned before any
			// pointer down, as SlideShowController does in its Start.
			onDeepTouch (this, current3DTouchID, normalized);
		}
	}
	
	void OnPointerEvent (PointerEvent evt,
	                     PointerEventData data)
	{
		switch (evt)
		{
		case PointerEvent.DOWN:
		{
			current3DTouchID = TouchPressureHelper.Instance.getTouchID(data.pointerId);
		}
			break;
		case PointerEvent.UP:
		{
			// This also has no null check and fires even when no pressure touch was recorded,
			// passing -1.
			onDeepTouchReleased (this, current3DTouchID);
			current3DTouchID = -1;
		}
			break;
		case PointerEvent.ENTER:
		{
		}
			break;
		case PointerEvent.CLICK:
		{
		}
			break;
		}
		
		if (itemClicked != null)
		{
			itemClicked (this, evt, data);
		}
	}
	
	public void OnPointerDown (PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.DOWN, eventData);
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.UP, eventData);
	}
	
	public void OnPointerEnter (PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.ENTER, eventData);
	}
	
	public void OnPointerExit (PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.EXIT, eventData);
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.CLICK, eventData);
	}
}
