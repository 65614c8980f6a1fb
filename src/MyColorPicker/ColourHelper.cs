using UnityEngine;

namespace MyColorPicker
{
  /// <summary>
  /// Colour to the hex text that the picker's hex field parses: RRGGBB, or RRGGBBAA when the
  /// colour is not opaque, with no '#'.
  /// </summary>
  public static class ColourHelper
  {
    public static string ToRGBHex(Color c)
    {
      Color32 c32 = c;
      string hex = c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
      return c32.a < 255 ? hex + c32.a.ToString("X2") : hex;
    }
  }
}
