/*
 * Wires four child buttons of the timeline toolbar to sequence commands on EventsManagerEditeur
 * once at Start. Update and SetSkinName have empty bodies, so after Start the class holds no state
 * and does nothing.
 */
using MimeVex;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;//PointDownEvent

namespace DaldeVio
{   
    public class ToolbarTimeline_OLD : MonoBehaviour
    {
         #region variables locales de la scene
        
        #endregion
//-------------------------
        #region mono
        void Start()
        {
            //--Setup Buttons for ToolBar   
            transform.Find("Button_New").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnNewSequence(); });
            transform.Find("Button_Copy").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnCopySequence(); });
            // Both save buttons pass null as the handler's single argument.
            transform.Find("Button_Save").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnSaveSequence(null); });
            transform.Find("Button_SaveAs").GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnSaveAsSequence(null); });
        }

        void Update()
        {
            
        }

        #endregion
//-------------------------
        #region callback OK
        public static void SetSkinName(string str)
        {
            
        }

        #endregion
    }//EocToolbarTimeline
}//eon
