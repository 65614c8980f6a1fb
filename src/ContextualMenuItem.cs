/*
 * Gives a contextual menu entry a hover highlight. It reuses or attaches a GenericEventsController
 * on the same object; on pointer Enter it paints the child Image blue with a light inner Image,
 * and on Exit it restores grey tones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContextualMenuItem : MonoBehaviour
{

    private GenericEventsController gec;

    private void Start()
    {
        gec = GetComponent<GenericEventsController>();
        if(gec == null)
        {
            gec = gameObject.AddComponent<GenericEventsController>();
        }

        // Expects children named Image and Image/Image; transform.Find returns null otherwise and
        // the colour writes throw. Other event types fall through the switch untouched.
        gec.AddEventCallback((GenericEventsController.eEventType ev, BaseEventData data) =>
        {
            switch (ev)
            {
                case GenericEventsController.eEventType.Enter:
                    {
                        PointerEventData pdata = (PointerEventData)data;

                        transform.Find("Image").GetComponent<Image>().color = new Color32(30, 149, 238, 255);
                        transform.Find("Image/Image").GetComponent<Image>().color = new Color32(232, 232, 232, 255);
                    }
                    break;

                case GenericEventsController.eEventType.Exit:
                    {
                        PointerEventData pdata = (PointerEventData)data;

                        transform.Find("Image").GetComponent<Image>().color = new Color32(232, 232, 232, 255);
                        transform.Find("Image/Image").GetComponent<Image>().color = new Color32(144, 144, 144, 255);
                    }

                    break;

            }
        });
    }

    private void Update()
    {

    }
}
