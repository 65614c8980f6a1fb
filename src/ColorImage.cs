/*
 * Keeps this object's Image color in step with a ColorPicker: Awake subscribes to the picker's
 * value changes, each new color is copied onto the Image, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

//requires a graphic to color over 
[RequireComponent(typeof(Image))]
public class ColorImage : MonoBehaviour {

    public ColorPicker picker;

    private Image image;

    void Awake()
    {
        image = GetComponent<Image>();
		picker.onValueChanged.AddListener(ColorChanged);
    }

    void OnDestroy()
    {
		picker.onValueChanged.RemoveListener(ColorChanged);
    }

    private void ColorChanged(Color newColor)
    {
        image.color = newColor;
    }
}
