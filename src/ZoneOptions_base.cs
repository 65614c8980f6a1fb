/*
 * Base for option panels; SetClipItem stores one ClipItem, shared statically by every instance.
 */
using UnityEngine;


using DaldeVio.nsVideoLine;

public abstract class ZoneOptions_base : MonoBehaviour
{
	protected static ClipItem mClipItem;
	
	public abstract void UpdateLocalisationsInUI();
	
	public void SetClipItem( ClipItem mi )
	{
		mClipItem = mi;
	}
}
