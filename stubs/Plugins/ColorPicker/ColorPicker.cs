// A small working stand-in for the HSV ColorPicker asset, written from its callers in src/: it holds
// the current colour and raises onValueChanged (and onHSVChanged) when the colour is set.
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    Color mColor = Color.red;

    public ColorChangedEvent onValueChanged = new ColorChangedEvent();
    public HSVChangedEvent onHSVChanged = new HSVChangedEvent();

    public Color CurrentColor
    {
        get { return mColor; }
        set
        {
            if (mColor == value) return;
            mColor = value;
            onValueChanged.Invoke(value);
            float h, s, v;
            Color.RGBToHSV(value, out h, out s, out v);
            onHSVChanged.Invoke(h, s, v);
        }
    }
}
