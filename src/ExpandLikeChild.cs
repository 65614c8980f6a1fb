/*
 * Two components that resize their own RectTransform every frame, in edit mode as well as play
 * mode. ExpandLikeChild copies the size of its first child plus padding on each enabled axis.
 * ExpandLikeChildsBound takes the bounding box of all children that have a RectTransform, adds
 * padding, and can copy the result into a LayoutElement's minimum sizes. The width and height
 * fields mirror the applied size for display only.
 */
using UnityEngine;
using UnityEngine.UI;


#region LIKECHILDS
[ExecuteInEditMode]
public class ExpandLikeChild : MonoBehaviour {

	GameObject child;

	public bool expandHorizontaly;
	public bool expandVerticaly;
	public int addHorizontaly;
	public int addVerticaly;
	
	[ShowOnly]
	public float width;
	[ShowOnly]
	public float height;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.childCount == 0)
			return;

		child = transform.GetChild(0).gameObject;
		
		Vector2 size = UITools.GetSize(gameObject);
		Vector2 childSize = UITools.GetSize(child);
		
		// A disabled axis keeps the current size. Example: a child of 100×40 with addHorizontaly
		// 10 and only horizontal expansion gives width 110, and the height stays as it was.
		width = (expandHorizontaly)? childSize.x + addHorizontaly : size.x;
		height = (expandVerticaly)? childSize.y + addVerticaly : size.y;
		
		UITools.SetSize(gameObject, new Vector2(width, height));
	}
}

[ExecuteInEditMode]
public class ExpandLikeChildsBound : MonoBehaviour
{
    GameObject child;

    public int addHorizontaly;
    public int addVerticaly;

    [ShowOnly]
    public float width;
    [ShowOnly]
    public float height;

    public bool applyXToLayoutElementIfExist;
    public bool applyYToLayoutElementIfExist;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.childCount == 0)
            return;


        // Starting at opposite extremes lets the first child with a RectTransform set both
        // corners.
        Vector2 bonn_min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 bonn_max = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < transform.childCount; i++)
        {
            child = transform.GetChild(i).gameObject;
            RectTransform rt = child.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Each child's extent is its position plus its rect size on each axis. Example:
                // (0,0) with size 50×20 and (60,10) with size 30×30 give min (0,0) and max
                // (90,40), so the size is 90×40 plus padding.
                Vector2 pos = UITools.GetPosition(child);
                Vector2 size = rt.rect.size;

                if (pos.x < bonn_min.x) bonn_min.x = pos.x;
                if (pos.y < bonn_min.y) bonn_min.y = pos.y;

                if (pos.x + size.x > bonn_max.x) bonn_max.x = pos.x + size.x;
                if (pos.y + size.y > bonn_max.y) bonn_max.y = pos.y + size.y;

            }
        }

        Vector2 setS = bonn_max - bonn_min + new Vector2(addHorizontaly, addVerticaly);

        UITools.SetSize(gameObject, setS);

        width = setS.x;
        height = setS.y;

        // Minimum sizes are written only for the axes whose flag is set, so a parent layout group
        // also sees the new size.
        LayoutElement le = this.GetComponent<LayoutElement>();
        if (le != null)
        {
            if (applyXToLayoutElementIfExist)
                le.minWidth = width;
            if (applyYToLayoutElementIfExist)
                le.minHeight = height;
        }
    }
}
#endregion
