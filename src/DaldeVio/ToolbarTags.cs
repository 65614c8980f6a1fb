/*
 * Turns four child buttons of the tag toolbar into calls to the editor's static tag-creation
 * events. Each click raises one EventsManagerEditeur method and passes no data, so this component
 * keeps no state of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using MimeVex;
using DaldeVio;


namespace DaldeVio
{
    public class ToolbarTags : MonoBehaviour
    {
        // ----------------------------
        // ----------------------------

        void Start()
        {
            // A name without a slash makes Find look only at direct children. If a child is
            // missing, Find returns null and the GetComponent call throws, so the later buttons
            // get no listener.
            transform.Find("Button_SingleChoise").GetComponent<Button>().onClick.AddListener(() =>
            {
                EventsManagerEditeur.OnAddSingleChoiseTag();
            });

            transform.Find("Button_MultiChoise").GetComponent<Button>().onClick.AddListener(() =>
            {
                EventsManagerEditeur.OnAddMultiChoiseTag();
            });

            transform.Find("Button_Simple").GetComponent<Button>().onClick.AddListener(() =>
            {
                EventsManagerEditeur.OnAddSimpleTag();
            });

            transform.Find("Button_Cibles").GetComponent<Button>().onClick.AddListener(() =>
            {
                EventsManagerEditeur.OnAddCiblesTag();
            });

        }

        // ----------------------------
        // ----------------------------

        void Update()
        {

        }
    }
}
