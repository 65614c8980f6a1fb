/*
 * Each frame, copies the parent PlaneVideoUI's custom position and scale into this object's Text
 * as a debug readout.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DaldeVio.nsVideoLine {
	public class PlaneVideoUI_DebugInfo : MonoBehaviour {

		private PlaneVideoUI planeUI;
		private Text text;




	void Start () {
		planeUI = transform.parent.GetComponent<PlaneVideoUI>();
		text = GetComponent<Text>();
		
	}


	    void Update () {
   			// With no current video item the text is left as it was, not cleared.
   			if( planeUI.currentVideoItem != null ){
   				text.text = "Clip infos\n";
   				text.text += "Position= " +planeUI.mCustomPosition+ "\n";
   				text.text += "Scale= " +planeUI.mCustomScale+ "\n";
   			}
	    }
	}
}
