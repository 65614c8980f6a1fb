/*
 * Binds three child buttons to the editor's crop and full-screen handlers once at Start; the class
 * keeps no state, and its Update is empty.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;//PointDownEvent




namespace DaldeVio
{
    public class ToolbarToolsImage : MonoBehaviour
    {
#region variables locales de la scene
        #endregion
//-------------------------
		#region mono
        void Start()
        {
			// Each button is found by its exact child name, so renaming one in the scene makes
			// Start throw at that line.
			transform.Find("Button_Crop1").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnCrop1(); });
			transform.Find("Button_Crop2").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnCrop2(); }); 
			transform.Find("Button_FullScreen").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnFullScreen(); }); 
			
        }
//-------------------------
        void Update()
        {
        }
		#endregion
    }//---class
}//----namespace
