/*
 * Animates a ring of spinner segments. Start clones the Item0 child of Image into copies rotated
 * evenly around it. Each Update then moves every segment's color between src and dst, so the
 * shading pattern travels around the ring.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Busy : MonoBehaviour 
{
	const int elementCount = 14;


	private List<GameObject> mItems = new List<GameObject>();
	private	float elapsedTime = 0;
	public Color src = Color.white;
	public Color dst = Color.black;

	public float turnPerSecond = 1.0f;

	GameObject mImage;

	// Use this for initialization
	public void Start () 
	{
		mImage = transform.Find("Image").gameObject;

		Build(elementCount, 1.0f);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		for(int i = 0; i < mItems.Count; i++)
		{
			// A segment's phase is its index fraction plus the turns elapsed, wrapped to 0..1.
			// With i=7, elapsedTime 0.25 and turnPerSecond 1, coef is 0.5+0.25=0.75, three
			// quarters of the way to dst.
			float coef = (float)i / elementCount;
			coef += elapsedTime * turnPerSecond;
			coef %=1;
			mItems[i].GetComponent<Image>().color = Color.Lerp(src, dst, coef);
		}

		elapsedTime += Time.deltaTime;
	}



	void Build(int nbStep, float speed)
	{
		GameObject go = mImage.transform.Find("Item0").gameObject;
		mItems.Add(go);
		for(int i = 1; i < nbStep; i++)
		{
			// Segment i sits at i/nbStep of a full turn; with 14 steps, Item1 is at about 25.7
			// degrees.
			float angle = (float)(i * 360) / nbStep;

			GameObject goItem2 = (GameObject)GameObject.Instantiate(go);
			goItem2.transform.SetParent(go.transform.parent);
			UITools.ResetRectTransform(goItem2);
			goItem2.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			goItem2.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			goItem2.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, angle);
			goItem2.name = "Item" + i;
			mItems.Add(goItem2);
		}
	}
}
