/*
 * Turns right-clicks on this object into contextual menu requests. At startup it hooks into a
 * GenericEventsController and sends the menu manager its own target type and game object, so the
 * chosen action knows which item was clicked.
 */
using MimeVex;
using UnityEngine;
using DaldeVio;
using DaldeVio.nsFileExplorer;

public class ContextualMenuTarget : MonoBehaviour
{
    public ContextualMenuManager.eContextualMenuTarget targetType;
	
    private GenericEventsController gec;

	// Use this for initialization
	void Start () {
        // Uses the event controller already on the object, or adds one if there is none.
        gec = GetComponent<GenericEventsController>();
        if (gec == null) gec = gameObject.AddComponent<GenericEventsController>();
        gec.AddEventCallback(delegate(GenericEventsController.eEventType ev, UnityEngine.EventSystems.BaseEventData data) {
            switch (ev)
            {
                case GenericEventsController.eEventType.Up:
                    // clic droit
                    var eventData = (UnityEngine.EventSystems.PointerEventData)data;
                    if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
                    {
                        // The mouse position is read inside OpenMenu, and the manager only builds
                        // menus for the file explorer and top-menu targets. Any other target type
                        // leaves the menu emptied and hidden.
                        ContextualMenuManager.OpenMenu(targetType, gameObject, ContextualMenuManager.eMode.ContextualMenu);
                    }
                    break;
            }
        });
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
