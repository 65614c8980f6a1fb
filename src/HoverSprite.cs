/*
 * Swaps the sprite of this object's Image as the UI pointer enters and leaves it, through the
 * event system's pointer handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HoverSprite : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler{

	public Sprite normalSprite;
	public Sprite hoverSprite;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnMouseEnter() {
		Debug.LogWarning("Enter");
	}

	public void OnPointerEnter(PointerEventData eventData) {
		this.GetComponent<Image>().sprite = hoverSprite;
		// An Image with a null sprite draws as a solid block, so it is made fully transparent
		// instead, while white leaves a set sprite's own colors untouched.
		if(hoverSprite == null) {
            this.GetComponent<Image>().color = Color.clear;
        } else {
            this.GetComponent<Image>().color = Color.white;
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
		this.GetComponent<Image>().sprite = normalSprite;
		if(normalSprite == null) {
            this.GetComponent<Image>().color = Color.clear;
        } else {
            this.GetComponent<Image>().color = Color.white;
        }
    }

}
