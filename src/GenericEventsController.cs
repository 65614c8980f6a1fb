/*
 * Relays Unity UI pointer, drag, move and drop callbacks to subscribers through one event that
 * carries an eEventType tag and the raw event data. A listener registered with AddEventCallback
 * receives every kind and switches on the tag itself. The controller only forwards events and
 * keeps no state beyond a running count of pointer enters minus exits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Unity refuses to add a second copy of this component to a GameObject, so GetComponent lookups
/// find the single dispatcher.
/// </summary>
[DisallowMultipleComponent] 
public class GenericEventsController : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler,  
IPointerDownHandler,
IPointerUpHandler,
IBeginDragHandler,   
IDragHandler,  
IEndDragHandler,  
IMoveHandler,
IDropHandler
{
	/// <summary>
	/// Incremented on each pointer enter and decremented on each exit; it is not clamped, so its
	/// value depends on Unity delivering those calls in pairs.
	/// </summary>
	public int mouseOnCount = 0;

	/// <summary>
	/// Payload of onUIEvents, pairing the event kind with the Unity data, which is PointerEventData
	/// for pointer and drag kinds and AxisEventData for Move.
	/// </summary>
	public class UIEventArgs : System.EventArgs
	{
		public eEventType ev;
		public BaseEventData data;

		public UIEventArgs( eEventType _ev , BaseEventData _data )
		{
			ev = _ev;
			data = _data;
		}
	}

	public enum eEventType
	{
		BeginDrag,
		Drag,
		EndDrag,
		Enter,
		Exit,
		Down,
		Up,
		Move,
		Drop,
	}
	
	public event EventHandler<UIEventArgs> onUIEvents;
	
	// Use this for initialization
	void Start ()
	{
		// Do nothing
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Do nothing
	}

	/// <summary>
	/// The callback is wrapped in a new anonymous delegate, so it cannot be unsubscribed on its own
	/// later; only RemoveAllEventCallback detaches it.
	/// </summary>
	public void AddEventCallback( Action<eEventType , BaseEventData > cb )
	{
		this.onUIEvents += delegate(object ev, UIEventArgs args) { cb( args.ev, args.data); };
	}

	public void RemoveAllEventCallback( )
	{
		// Clears every subscriber at once, including any added directly to onUIEvents.
		onUIEvents = null;
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		// Raising an event that has no subscribers would throw a NullReferenceException, so every
		// handler checks for null first.
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs (eEventType.BeginDrag, eventData));
		}
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Drag, eventData));
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.EndDrag, eventData));
		}
	}

	#region IPointerDownHandler implementation
	// Left mouse click down
	public void OnPointerDown(PointerEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Down, eventData));
		}
	}
	#endregion
	
	#region IPointerUpHandler implementation
	// Left mouse click up
	public void OnPointerUp(PointerEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Up, eventData));
		}
	}
	#endregion
	
	#region IPointerEnterHandler implementation
	// Effect Pointer enter
	public void OnPointerEnter(PointerEventData eventData)
	{
		// The count changes even when nobody is subscribed.
		++mouseOnCount;

		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Enter, eventData));
		}
	}
	#endregion
	#region IPointerExitHandler implementation
	// Effect Pointer exit
	public void OnPointerExit(PointerEventData eventData)
	{
		--mouseOnCount;

		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Exit, eventData));
		}
	}
	#endregion

	public void OnMove(AxisEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Move, eventData));
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (this.onUIEvents != null)
		{
			onUIEvents(this, new GenericEventsController.UIEventArgs(eEventType.Drop, eventData));
		}
	}
}
