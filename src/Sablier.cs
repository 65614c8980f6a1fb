/*
 * Runs one shared spinner with a caption through static calls, using the same ring animation as
 * Busy. The first StartSablier loads the prefab, builds the rotated segments and parents the
 * result to the given canvas. Later calls only restyle, retext and show it, and StopSablier hides
 * it. Because the segments and objects are static, every Sablier component reads the same list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Sablier : MonoBehaviour 
{
	const int elementCount = 14;
	static List<GameObject> mItems = new List<GameObject>();
	private	float elapsedTime = 0;
	public Color src = Color.white;
	public Color dst = Color.black;

	public float turnPerSecond = 1.0f;


	static GameObject mRoot;
	static GameObject mImage;
	static GameObject mText;
	static GameObject mCanvas;



	// Use this for initialization
	public void Start () 
	{
	}
	
	// Update is called once per frame
	public void Update () 
	{
		for(int i = 0; i < mItems.Count; i++)
		{
			float coef = (float)i / elementCount;
			coef += elapsedTime * turnPerSecond;
			coef %=1;
			mItems[i].GetComponent<Image>().color = Color.Lerp(src, dst, coef);
		}

		elapsedTime += Time.deltaTime;
	}



	/// <summary>
	/// The hourglass with its plain look: one turn a second, from white to black.
	/// </summary>
	public static void StartSablier(Canvas cv, string texte)
	{
		StartSablier(cv, texte, 1f, Color.white, Color.black);
	}

	public static void StartSablier(Canvas cv, string texte, float turnPerSecond, Color src, Color dst, bool dispBackground=true)
	{
		// The spinner is built only once, so a later call with a different canvas keeps the first
		// one.
		if(mRoot == null)
		{
			mCanvas = cv.gameObject;

			mRoot = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Sablier/Sablier"));
			mRoot.name = "MySablier";

			mImage = mRoot.transform.Find("Sablier/Image").gameObject;
			mText  = mRoot.transform.Find("Sablier/Text").gameObject;

			Build(elementCount, 1.0f);
		}

		// Assumes the prefab root carries a Sablier component, whose Update then animates the
		// shared segments.
		mRoot.GetComponent<Sablier>().turnPerSecond = turnPerSecond;
		mRoot.GetComponent<Sablier>().src = src;
		mRoot.GetComponent<Sablier>().dst = dst;

		mRoot.transform.Find("Back").gameObject.SetActive(dispBackground);

		SetText(texte);
		mRoot.SetActive(true);
	}


	public static void SetPosition(Vector2 pos)
	{
		UITools.SetPosition(mRoot, pos);
	}


	public static void StopSablier()
	{
		if(mRoot == null)
		{
			return;
		}

		mRoot.SetActive(false);
	}



	/// <summary>
	/// Works only after StartSablier has built the objects, since mText is null before that.
	/// </summary>
	public static void SetText(string texte)
	{
		mText.GetComponent<Text>().text = texte;
	}

	public static void SetTextColor(Color col)
	{
		mText.GetComponent<Text>().color = col;
	}


	static void Build(int nbStep, float speed)
	{
		GameObject go = mImage.transform.Find("Item0").gameObject;
		// Clearing first keeps the list from holding segments left over from an earlier build.
		mItems.Clear();
		mItems.Add(go);
		for(int i = 1; i < nbStep; i++)
		{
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



		// mCanvas is set just before Build runs, so the parent is the canvas passed to the first
		// StartSablier.
		mRoot.transform.SetParent(mCanvas.transform);
		UITools.ResetRectTransform(mRoot);

	}
}
