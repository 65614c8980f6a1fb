/*
 * Lets the video player be scrubbed by dragging over the timeline, and counts pointer hovers over
 * the object.
 */
using DaldeVio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CurseurEventsController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public int mouseOnCount = 0;
    public Text text;
    public RectTransform timeLine;
    public LecteurVideo lecteurVideo;

    public bool authorizeDrag = true;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Each drag callback checks authorizeDrag and lecteurVideo first, so begin, drag and end
        // are all skipped together.
        if (!authorizeDrag) return;
        if (lecteurVideo == null) return;
        Debug.Log("OnBeginDrag");
        lecteurVideo.OnBeginDrag();
    }

    public void OnDrag(PointerEventData data)
    {
        if (!authorizeDrag) return;
        if(lecteurVideo == null)return;
        Debug.Log("OnDrag");

        // The x of this local point is measured from the timeline's pivot, not from its left edge.
        Vector3 mLocalPointerPosition = timeLine.transform.InverseTransformPoint(Input.mousePosition);

        // With the pivot at the left edge, x 150 on a bar 600 wide gives 0.25. Outside the bar the
        // ratio can go below 0 or above 1.
        float ratio = mLocalPointerPosition.x / timeLine.GetComponent<RectTransform>().rect.width;
        lecteurVideo.OnDrag(ratio);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!authorizeDrag) return;
        if (lecteurVideo == null)return;
        Debug.Log("OnEndDrag");
        lecteurVideo.OnEndDrag();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Goes up on enter and down on exit, so it stays above zero while the pointer is over the
        // object.
        this.mouseOnCount++;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.mouseOnCount--;
    }
}
