/*
 * Scales the event system's drag threshold at start by screen DPI over 160, and never lowers it
 * below its original value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThresholdUtil : MonoBehaviour {

    void Start()
    {
        int basePixelDrag = EventSystem.current.pixelDragThreshold;

        EventSystem.current.pixelDragThreshold = Mathf.Max(basePixelDrag, (int)(basePixelDrag * Screen.dpi / 160f));
        Debug.Log("DragThresholdUtil is set to : " + EventSystem.current.pixelDragThreshold);
    }

}
