using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.IO;
using System.Xml;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
    /// <summary>
    /// Timeline line that holds only tag markers; it refuses files, interactions and clips dropped
    /// from outside.
    /// </summary>
    public class TagsLine : BaseLine
    {


        // MONOBEHAVIOUR
        void Start()
        {
            typeLine = eLineType.Tag;

            mRight = transform.Find("LineElements/Right").gameObject;
            // Mouse events on the right side of the line go to OnEventsCallback.
            mRight.GetComponent<GenericEventsController>().AddEventCallback(OnEventsCallback);


            // ajoute 'on click' sur le bouton reset
            UnityAction tu;
            // The reset button clears the answer state in both managers so tags and interactions
            // stay in step.
            tu = () =>
            {
                MimeVex.TagsManager.ResetTagsState();
                MimeVex.InteractionsManager.ResetTagsState();
            };
            transform.Find("LineElements/Left/BtReset").GetComponent<Button>().onClick.AddListener(tu);

        }

        // Update is called once per frame
        void Update()
        {
        }



        // GESTION INTERACTION AVEC LA LIGNE

        override public bool IsCompatibleItem(eLineItemType t)
        {
            if (t == eLineItemType.Tag) return true;
            return false;
        }

        override public bool IsCompatibleFileType(nsFileExplorer.eFileType ft)
        {
            // on est sur une ligne de tags, on NE peut PAS y mettre de fichier de la HD (le drag drop sera refusé)
            return false;
        }

        override public bool IsCompatibleInteractionType(eInteractionType it)
        {
            // on est sur une ligne de tags, on n'accepte pas d'interaction
            return false;
        }

        override public bool IsCompatibleClip(ClipItem c)
        {
            return false;
        }



        // Rappel des evenement du cache souris
        void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    
                    break;

                case GenericEventsController.eEventType.Down:
                    EventsManagerEditeur.ClicOrDragOnLines(false, this);
                    break;

                case GenericEventsController.eEventType.Drag:
                    EventsManagerEditeur.ClicOrDragOnLines(true, this);
                    break;

                case GenericEventsController.eEventType.EndDrag:
                    break;

                case GenericEventsController.eEventType.Enter:
                    DragManager.OnEnterTagsLine(this);
                    break;

                case GenericEventsController.eEventType.Exit:
                    DragManager.OnExitTagsLine();
                    break;
            }
        }




        // Supprime tous les elements de la ligne
        override public void Clean()
        {
            base.Clean();

            // Every item is destroyed before the list is cleared so no marker objects are left in
            // the scene.
            foreach (TagItem it in mAllItems)
                it.Destroy();

            mAllItems.Clear();
            UpdateDisplay();
        }




        // Se debrouille pour mettre a jour le affichage de ses éléments
        override public void UpdateDisplay()
        {
            foreach (TagItem it in mAllItems)
            {
                it.UpdateDisplay();
            }
        }




        /// <summary>
        /// obj is an old screen Tag or an Interaction; posMS is not used because the marker always
        /// takes its tag's or its clip's position.
        /// </summary>
        override public BaseItem AddItemInLine(float posMS, object obj)
        {
            // creation
            TagItem newItem = obj is Tag ? new TagItem((Tag)obj, this) : new TagItem((Interaction)obj, this);
            mAllItems.Add(newItem);

            // update
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();

            return newItem;
        }

        // Ajout une fois qu'il a été cree. move
        override public void AddExistingItemInLine(BaseItem vid)
        {
        }


        // Supprime l'element de la ligne. Attention il ne fait que supprimer de la ligne, pas du dossier lui meme
        override public void RemoveItemInLine(BaseItem it)
        {
            // The item is removed from the list before it is destroyed, so no display update
            // reaches a destroyed marker.
            mAllItems.Remove(it);
            it.Destroy();

            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();
        }



        override public void ReadSequence(XmlTextReader rdr)
        {
        }

        override public void WriteSequence(XmlTextWriter writer)
        {
        }

        override public void WriteSequence(MemoryStream ms)
        {
        }

        override public void ReadSequence(MemoryStream ms)
        {
        }
    }
}
