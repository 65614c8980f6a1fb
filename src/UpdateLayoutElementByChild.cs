/*
 * Each frame, sizes this object's LayoutElement from the measured size of its first child plus
 * fixed padding, for whichever min and preferred fields are enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateLayoutElementByChild : MonoBehaviour {
	public	bool		updateMinWidth = false;
	public	bool		updateMinHeight = false;

	public	bool		updatePreferredWidth = false;
	public	bool		updatePreferredHeight = false;

	public	int			addHorizontaly = 0;
	public	int			addVerticaly = 0;

	[ShowOnly]
	public	float		width;
	[ShowOnly]
	public	float		height;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Without a child or a LayoutElement nothing is measured, and width and height keep their
		// last values.
		if (transform.childCount == 0)
			return;

		GameObject child = transform.GetChild (0).gameObject;
		LayoutElement le = GetComponent<LayoutElement> ();
		if (le == null)
			return;
		Vector2 childSize = UITools.GetSize (child);

		// Recorded for inspection even when no update flag is set.
		width = childSize.x;
		height = childSize.y;

		if (updateMinWidth) {
			le.minWidth = childSize.x + addHorizontaly;
		}
		if (updateMinHeight) {
			le.minHeight = childSize.y + addVerticaly;
		}
		if (updatePreferredWidth) {
			// A 120-wide child with addHorizontaly 10 gives preferredWidth 130.
			le.preferredWidth = childSize.x + addHorizontaly;
		}
		if (updatePreferredHeight) {
			le.preferredHeight = childSize.y + addVerticaly;
		}

	}
}
