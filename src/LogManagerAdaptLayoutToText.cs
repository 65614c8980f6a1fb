/*
 * Each frame sets this object's LayoutElement minHeight to its child Text height, never below
 * minHeight, so a row grows to fit its text.
 */
using UnityEngine;

public class LogManagerAdaptLayoutToText : MonoBehaviour 
{
	GameObject mChildText;
	RectTransform mRE;
	UnityEngine.UI.LayoutElement mLE;
	public int minHeight = 30;

	void Start () 
	{
		mChildText = transform.Find("Text").gameObject;
		mRE = mChildText.GetComponent<RectTransform>();
		mLE = gameObject.GetComponent<UnityEngine.UI.LayoutElement>();
	}
		
	void Update () 
	{
		mLE.minHeight = mRE.rect.height > minHeight ? mRE.rect.height : minHeight;
	}
}
