/*
 * Debug helper that counts pointer enters minus exits. Each frame, when a Text is assigned, it
 * turns the text green while the count is positive and writes the rect, the mouse position and
 * that position in local space.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEventsController : MonoBehaviour, 
                                       IPointerEnterHandler, 
                                       IPointerExitHandler
{
	public int mouseOnCount;
	public UnityEngine.UI.Text text;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(text!=null)
		{
			text.color = mouseOnCount>0?Color.green:Color.white;

			Rect r = GetComponent<RectTransform>().rect;

			Vector3 localPoint = transform.InverseTransformPoint(Input.mousePosition);

			string str = "Rect="+r+"\nmousPos="+Input.mousePosition+"\nInv="+localPoint;
			text.text = str;


		}
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		mouseOnCount++;
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		mouseOnCount--;
	}
}
