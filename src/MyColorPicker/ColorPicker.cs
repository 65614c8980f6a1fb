using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MyColorPicker
{
    /// <summary>
    /// Chooses which range a colour value is read in, for example 0.5 under ZeroToOne or 128 under
    /// ZeroTo255.
    /// </summary>
    public enum ScaleMode
    {
        // use scale values from 0 to 1.0f
        ZeroToOne,
        // use scale values from 0 to 255
        ZeroTo255,
    }

    /// <summary>
    /// Covers both the RGB and the HSV channels in one enum.
    /// </summary>
    public enum Axis
    {
        R,G,B,H,S,V
    };
}
