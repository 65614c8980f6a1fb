/*
 * Each frame converts the mouse position into coordinates inside the zone rectangle with UITools
 * and writes every result to the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestConvertionsUITools : MonoBehaviour
{
  public Text text;
  public RectTransform zone;

	// Use this for initialization
	void Start ()
  {

	}

	// Update is called once per frame
	void Update ()
  {

    Vector2 mousePos = Input.mousePosition;
    Vector2 mouseHomo = UITools.ScreenPosition_to_HomogeneCoordInRectangle(zone.gameObject, mousePos);

    text.text = string.Empty;
    text.text += "Mouse pos: " + mousePos + "\n";

    text.text += "ScreenPosition_to_UiInRectangle = " + UITools.ScreenPosition_to_UiInRectangle(zone.gameObject, mousePos) + "\n";
    text.text += "ScreenPosition_to_HomogeneCoordInRectangle = " + mouseHomo + "\n";

    // Feeds the homogeneous result back into HomogeneCoord_to_ui, so its output can be compared
    // with the ScreenPosition_to_UiInRectangle line above.
    text.text += "HomogeneCoord_to_ui = " + UITools.HomogeneCoord_to_ui(zone.gameObject, mouseHomo, false) + "\n";
  }
}
